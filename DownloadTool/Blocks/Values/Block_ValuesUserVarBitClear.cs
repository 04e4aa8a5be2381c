/*
 * Defines a function block that takes one trigger input named Tr and has no outputs. Its two
 * settings, a user variable and a bit number, sit at fixed positions 0 and 1 of the inherited
 * parameter list. The UserVar and BitNumber properties map onto those two slots, and the property
 * grid edits UserVar through a custom editor and converter.
 */
namespace DownloadTool.Blocks.Values
{
    using System.Drawing.Design;
    using System.ComponentModel;
    using System.Windows.Media;
    using NetworkModel;
    using Utils;

    #region 使用者變數 bit清除
    class Block_ValuesUserVarBitClear : NodeViewModel {
        int InputsCount = 1;
        int OutputsCount = 0;

        public static string UIName = DownloadTool.Properties.Resources.blUserVariableBitClear;

        public Block_ValuesUserVarBitClear() {
            base.Name = UIName;
            base.original_UIName = UIName;
            InputConnectors.Add(new ConnectorViewModel("Tr"));

            eUserVarId defaultValue = eUserVarId.UserVar_1_HR0;
            Parameters.Add(new ParameterViewModel("UserVar", DownloadTool.Properties.Resources.pUserVar + ":", defaultValue));

            ushort defaultBitNumber = 0;
            // The default is typed as ushort so that the BitNumber getter's (ushort) cast unboxes
            // it correctly.
            Parameters.Add(new ParameterViewModel("BitNumber", DownloadTool.Properties.Resources.pBitNumberDescr + ":", defaultBitNumber));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pUserVar")]
        [LDescription("pUserVar")]
        [Editor(typeof(UserVarIDEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(UserVarIDConverter))]
        public eUserVarId UserVar {
            get {
                return (eUserVarId)Parameters[0].Value;
            }
            set {
                // An enum value whose integer lies outside 0 to 99 is dropped without error, and
                // the previously chosen variable stays.
                if ((int)value < 0 || (int)value > 99) return;
                if (Parameters[0].Value == value) return;
                Parameters[0].Value = value;
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pBitNumber")]
        [LDescription("pBitNumberDescr")]
        public ushort BitNumber {
            get {
                return (ushort)Parameters[1].Value;
            }
            set {
                // Only bit numbers 0 to 15 are accepted; for example, 16 is ignored and the old
                // bit number stays.
                if (value > 15) return;
                if (Parameters[1].Value == value) return;
                Parameters[1].Value = value;
            }
        }
    }
    #endregion
}

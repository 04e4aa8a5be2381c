/*
 * Defines a function block with no inputs and one output named Q. Its only setting is a name
 * identifier, kept as the first inherited parameter and exposed to the property grid through
 * NameID.
 */
namespace DownloadTool.Blocks.Values {
    using System.Drawing.Design;
    using System.ComponentModel;
    using NetworkModel;
    using Utils;

    #region Block_ValuesGlobalValueOutput 寫入全域變數參數用
    class Block_ValuesGlobalValueOutput : NetworkModel.NodeViewModel {
        int InputsCount = 0;
        int OutputsCount = 1;

        public static string UIName = DownloadTool.Properties.Resources.blGlobalValueOutput;

        public Block_ValuesGlobalValueOutput() {
            base.Name = UIName;
            base.original_UIName = UIName;
            this.OutputConnectors.Add(new NetworkModel.ConnectorViewModel("Q"));
            Parameters.Add(new ParameterViewModel("NameID", DownloadTool.Properties.Resources.pNameID + ":", DownloadTool.Properties.Resources.mValue + " 1"));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pNameID")]
        [LDescription("pNameIDDescr")]
        public string NameID {
            get {
                return (string)Parameters[0].Value;
            }
            set {
                // A name of 127 characters or more is dropped without any error, so the previous
                // name stays; for example, a 126-character name is accepted and a 127-character
                // one is ignored.
                if (value.Length >= 127) return;
                if (Parameters[0].Value == value) return;
                Parameters[0].Value = value;
            }
        }
    }
    #endregion
}

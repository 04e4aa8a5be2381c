/*
 * Defines a function block that supplies one constant number. It has no inputs and one output
 * connector. The number is stored as the first entry of the inherited parameter list, which the
 * DecimalValue property reads and writes for the property grid.
 */
namespace DownloadTool.Blocks.Values {
    using System.Drawing.Design;
    using System.ComponentModel;
    using NetworkModel;
    using Utils;

    #region Block_ValuesDecimal
    class Block_ValuesDecimal : NodeViewModel {
        int InputsCount = 0;
        int OutputsCount = 1;

        public static string UIName = DownloadTool.Properties.Resources.blDecimalValue;

        public Block_ValuesDecimal() {
            base.Name = UIName;
            base.original_UIName = UIName;
            this.OutputConnectors.Add(new ConnectorViewModel(DownloadTool.Properties.Resources.mValue));
            // The default is cast to float so that the getter's (float) unboxing succeeds; a boxed
            // double or int in this slot would throw there.
            Parameters.Add(new ParameterViewModel("DecimalValue", DownloadTool.Properties.Resources.pDecimalValue + ":", (float)1));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pDecimalValue")]
        [LDescription("pDecimalValueDescr")]
        public float DecimalValue {
            get {
                return (float)Parameters[0].Value;
            }
            set {
                if (Parameters[0].Value == value) return;
                Parameters[0].Value = value;
            }
        }
    }
    #endregion
}

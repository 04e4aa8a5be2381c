/*
 * Defines an editor node for a two-button dimmer with inputs "+" and "-", one output "AQ", and
 * four float parameters. The constructor creates the connectors and parameters in a fixed order.
 * The four properties then read and write those parameters by position, so a property-grid edit
 * changes the value the node itself stores.
 */
namespace DownloadTool.Blocks.Buttons
{
    class Block_ButtonsDimmer2 : NetworkModel.NodeViewModel
    {
        /// <summary>
        /// Hides the base class's static UIName. The constructor copies it into both Name and
        /// original_UIName.
        /// </summary>
        public static new string UIName = DownloadTool.Properties.Resources.blDimmerTwoButtons;
        private int InputsCount = 2;
        private int OutputsCount = 1;

        public Block_ButtonsDimmer2()
            : base()
        {
            this.Name = UIName;
            original_UIName = UIName;

            // Connectors are added in order, so "+" sits at input index 0 and "-" at index 1.
            InputConnectors.Add(new NetworkModel.ConnectorViewModel("+"));
            InputConnectors.Add(new NetworkModel.ConnectorViewModel("-"));

            OutputConnectors.Add(new NetworkModel.ConnectorViewModel("AQ"));

            // The order of these adds fixes indices 0 to 3, which the properties below use.
            // Reordering them would make each property edit a different parameter.
            Parameters.Add(new NetworkModel.ParameterViewModel("ShortLongTime", DownloadTool.Properties.Resources.pShortLongTimeDescr + ":", 0.3f));
            Parameters.Add(new NetworkModel.ParameterViewModel("FullRangeTime", DownloadTool.Properties.Resources.pFullRangeTimeDescr + ":", 3f));
            Parameters.Add(new NetworkModel.ParameterViewModel("MinOutputValue", DownloadTool.Properties.Resources.pMinOutputValueDescr + ":", 0f));
            Parameters.Add(new NetworkModel.ParameterViewModel("MaxOutputValue", DownloadTool.Properties.Resources.pMaxOutputValueDescr + ":", 10f));
        }

        /// <summary>
        /// The setter assigns only when the new value differs from the stored one, so writing an
        /// equal value leaves the parameter untouched.
        /// </summary>
        [System.ComponentModel.Category("Element"), System.ComponentModel.ReadOnly(false), LDisplayName("pShortLongTime"), LDescription("pShortLongTimeDescr")]
        public float ShortLongTime { get { return Parameters[0].Value; } set { if (Parameters[0].Value != value) Parameters[0].Value = value; } }

        [System.ComponentModel.Category("Element"), System.ComponentModel.ReadOnly(false), LDisplayName("pFullRangeTime"), LDescription("pFullRangeTimeDescr")]
        public float FullRangeTime { get { return Parameters[1].Value; } set { if (Parameters[1].Value != value) Parameters[1].Value = value; } }

        [System.ComponentModel.Category("Element"), System.ComponentModel.ReadOnly(false), LDisplayName("pMinOutputValue"), LDescription("pMinOutputValueDescr")]
        public float MinOutputValue { get { return Parameters[2].Value; } set { if (Parameters[2].Value != value) Parameters[2].Value = value; } }

        [System.ComponentModel.Category("Element"), System.ComponentModel.ReadOnly(false), LDisplayName("pMaxOutputValue"), LDescription("pMaxOutputValueDescr")]
        public float MaxOutputValue { get { return Parameters[3].Value; } set { if (Parameters[3].Value != value) Parameters[3].Value = value; } }
    }
}

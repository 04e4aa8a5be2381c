/*
 * Defines a graph node with no inputs and one output named I, carrying two parameters: the module
 * and the digital input channel it reads. The Module and Channel properties reach those parameters
 * by position, so the constructor fixes their order.
 */
using NetworkModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace DownloadTool.Blocks.DigitalIO
{
    class Block_DigitalIOInput : NodeViewModel
    {
        int InputsCount = 0;
        int OutputsCount = 1;

        public static string UIName = Properties.Resources.blDigitalInput;

        public Block_DigitalIOInput()
        {
            Name = UIName;
            original_UIName = UIName;

            OutputConnectors.Add(new ConnectorViewModel("I"));
            
            // Order matters because Module is Parameters[0] and Channel is Parameters[1]; the
            // defaults are Leonis and Channel1.
            Parameters.Add(new ParameterViewModel("Module", Properties.Resources.pModuleDescr + ":", Utils.eModule.Leonis));
            Parameters.Add(new ParameterViewModel("Channel", Properties.Resources.pChannelDescr + ":", Utils.eChannelsDigitalInputs.Channel1));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pModule")]
        [LDescription("pModuleDescr")]
        public Utils.eModule Module
        {
            // Unboxing throws if the stored value is not an eModule.
            get { return (Utils.eModule)Parameters[0].Value; }
            set { if((Utils.eModule)Parameters[0].Value != value) Parameters[0].Value = value; }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pChannel")]
        [LDescription("pChannelDescr")]
        public Utils.eChannelsDigitalInputs Channel
        {
            get { return (Utils.eChannelsDigitalInputs)Parameters[1].Value; }
            set { if ((Utils.eChannelsDigitalInputs)Parameters[1].Value != value) Parameters[1].Value = value; }
        }
    }
}

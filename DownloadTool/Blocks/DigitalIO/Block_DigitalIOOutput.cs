/*
 * Mirrors the digital input node for outputs, with one input named Q and no outputs. Its module
 * and channel parameters are read by position, and the channel comes from the digital output
 * channel set.
 */
using NetworkModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace DownloadTool.Blocks.DigitalIO
{
    class Block_DigitalIOOutput : NodeViewModel
    {
        int InputsCount = 1;
        int OutputsCount = 0;

        public static string UIName = Properties.Resources.blDigitalOutput;

        public Block_DigitalIOOutput()
        {
            Name = UIName;
            original_UIName = UIName;

            InputConnectors.Add(new ConnectorViewModel("Q"));

            // They are added in this order because Module reads Parameters[0] and Channel reads
            // Parameters[1]; the defaults are Leonis and Channel1.
            Parameters.Add(new ParameterViewModel("Module", Properties.Resources.pModuleDescr + ":", Utils.eModule.Leonis));
            Parameters.Add(new ParameterViewModel("Channel", Properties.Resources.pChannelDescr + ":", Utils.eChannelsDigitalOutputs.Channel1));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pModule")]
        [LDescription("pModuleDescr")]
        public Utils.eModule Module
        {
            get { return (Utils.eModule)Parameters[0].Value; }
            set { if((Utils.eModule)Parameters[0].Value != value) Parameters[0].Value = value; }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pChannel")]
        [LDescription("pChannelDescr")]
        public Utils.eChannelsDigitalOutputs Channel
        {
            get { return (Utils.eChannelsDigitalOutputs)Parameters[1].Value; }
            // Skips the write when the new channel equals the stored one, so only real changes
            // reach the parameter.
            set { if ((Utils.eChannelsDigitalOutputs)Parameters[1].Value != value) Parameters[1].Value = value; }
        }
    }
}

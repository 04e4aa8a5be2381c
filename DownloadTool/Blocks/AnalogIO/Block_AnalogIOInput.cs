/*
 * Defines the analog input block for the scheme editor. It has no input connectors and one output
 * connector labelled AI. Its module and channel are stored as the first two entries of Parameters,
 * and the typed Module and Channel properties read and write those entries so a property grid can
 * edit them under the Element category.
 */
using System.ComponentModel;

using NetworkModel;
using Utils;

namespace DownloadTool.Blocks.AnalogIO
{
    class Block_AnalogIOInput : NodeViewModel
    {
        int InputsCount = 0;
        int OutputsCount = 1;

        public static string UIName = Properties.Resources.blAnalogInput;

        public Block_AnalogIOInput()
        {
            Name = UIName;
            original_UIName = UIName;

            OutputConnectors.Add(new ConnectorViewModel("AI"));

            // Order matters here: Module reads and writes Parameters[0] and Channel reads and
            // writes Parameters[1], so the module parameter must be added before the channel
            // parameter.
            Parameters.Add(new ParameterViewModel("Module", Properties.Resources.pModuleDescr + ":", eModule.Leonis));
            Parameters.Add(new ParameterViewModel("Channel", Properties.Resources.pChannelDescr + ":", eChannelsAnalogInputs.Channel1));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pModule")]
        [LDescription("pModuleDescr")]
        public eModule Module { get { return Parameters[0].Value; } set { if (Parameters[0].Value != value) Parameters[0].Value = value; } }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pChannel")]
        [LDescription("pChannelDescr")]
        public eChannelsAnalogInputs Channel { get { return Parameters[1].Value; } set { if (Parameters[1].Value != value) Parameters[1].Value = value; } }
    }
}

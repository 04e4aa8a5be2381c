/*
 * Defines the analog output block, the mirror of the input block. It has one input connector
 * labelled AQ and no outputs. Module and channel are held in Parameters[0] and Parameters[1] and
 * exposed as typed properties for the property grid.
 */
using System.ComponentModel;

using NetworkModel;
using Utils;

namespace DownloadTool.Blocks.AnalogIO
{
    class Block_AnalogIOOutput : NodeViewModel
    {
        int InputsCount = 1;
        int OutputsCount = 0;
        
        public static string UIName = Properties.Resources.blAnalogOutput;

        public Block_AnalogIOOutput()
        {
            Name = UIName;
            original_UIName = UIName;

            InputConnectors.Add(new ConnectorViewModel("AQ"));

            // Unlike the input block, the parameter names here come from the localized resources
            // pModule and pChannel rather than fixed strings. The module must still be added
            // first, because the properties index Parameters by position.
            Parameters.Add(new ParameterViewModel(Properties.Resources.pModule, Properties.Resources.pModuleDescr + ":", eModule.Leonis));
            Parameters.Add(new ParameterViewModel(Properties.Resources.pChannel, Properties.Resources.pChannelDescr + ":", eChannelsAnalogOutputs.Channel1));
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
        public eChannelsAnalogOutputs Channel { get { return Parameters[1].Value; } set { if (Parameters[1].Value != value) Parameters[1].Value = value; } }
    }
}

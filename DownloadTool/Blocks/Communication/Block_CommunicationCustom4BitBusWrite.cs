/*
 * A diagram block with one input connector, "Value", and no outputs. Its only parameter picks a
 * channel on the custom 4-bit bus and defaults to Channel1. The Channel property reads and writes
 * that parameter as Parameters[0], so it relies on the constructor adding it first.
 */
using System.ComponentModel;

using NetworkModel;
using Utils;

using DownloadTool.Properties;

namespace DownloadTool.Blocks.Communication
{
    class Block_CommunicationCustom4BitBusWrite : NodeViewModel
    {
        private int InputsCount = 1, OutputsCount = 0;

        // ========================================
        #region Static Constructors end Destructors

        public Block_CommunicationCustom4BitBusWrite()
        {
            Name = UIName; original_UIName = UIName;
            
            this.InputConnectors.Add(new ConnectorViewModel("Value"));

            Parameters.Add(new ParameterViewModel("Channel", Resources.pChannel + ":", eChannelsCustom4BitBus.Channel1));
        }

        #endregion
        // ========================================

        public static string UIName = Resources.blCustom4bitBusWrite;

        // ========================================

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pChannel", categoryLocalized: false)]
        [LDescription("pChannelDescr", categoryLocalized: false)]
        public eChannelsCustom4BitBus Channel
        {
            get { return Parameters[0].Value; }
            set
            {
                // The write happens only when the value differs, so assigning the current channel
                // leaves the parameter untouched.
                if (Parameters[0].Value != value) Parameters[0].Value = value;
            }
        }

    }
}

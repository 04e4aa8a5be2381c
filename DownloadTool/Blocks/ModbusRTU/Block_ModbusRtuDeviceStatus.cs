/*
 * Defines a diagram block with no inputs, one output connector for a communication error, and one
 * slave-address parameter that defaults to 1. The SlaveAddr property reads and writes
 * Parameters[0], so it depends on that parameter being added first in the constructor.
 */
using NetworkModel;
using System.ComponentModel;

namespace DownloadTool.Blocks.ModbusRTU
{
    class Block_ModbusRtuDeviceStatus : NodeViewModel
    {
        public static string UIName = Properties.Resources.blModbusRTUDeviceStatus;

        int InputsCount = 0;
        int OutputsCount = 1;

        public Block_ModbusRtuDeviceStatus()
        {
            Name = UIName;
            original_UIName = UIName;

            OutputConnectors.Add(new ConnectorViewModel(Properties.Resources.mCommunicationError));
            Parameters.Add(new ParameterViewModel("SlaveAddr", Properties.Resources.pSlaveAddr + ":", (ushort)1));
        }


        #region Block parameters
        [Category("Element"),
        ReadOnly(false),
        LDisplayName("pSlaveAddr"),
        LDescription("pSlaveAddrDescr")]
        public ushort SlaveAddr
        {
            get
            {
                // The stored value was boxed as a ushort in the constructor, so this unboxing cast
                // matches it.
                return (ushort)(Parameters[0].Value);
            }

            set
            {
                // Out-of-range values are dropped without notice, so setting 0 or 248 keeps the
                // previous address.
                if (value < 1 || value > 247) return;

                if (Parameters[0].Value != value)
                    Parameters[0].Value = value;
            }
        }
        #endregion
    }
}

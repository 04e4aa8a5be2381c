using NetworkModel;
using System.ComponentModel;
using Utils;

namespace DownloadTool.Blocks.ModbusRTU
{
    class Block_ModbusRtuDiscreteInputRead : NodeViewModel
    {
        int InputsCount = 0;
        int OutputsCount = 1;

        public static string UIName = Properties.Resources.blModbusRTUDiscreteInput;

        public Block_ModbusRtuDiscreteInputRead()
        {
            Name = UIName;

            original_UIName = UIName;

            /* add the connectors */
            OutputConnectors.Add(new ConnectorViewModel("Value"));

            /* add the parameters (to allow in place editing to set the output values) */
            Parameters.Add(new ParameterViewModel("SlaveAddr", Properties.Resources.pSlaveAddr + ":", (ushort)1));
            Parameters.Add(new ParameterViewModel("RegAddr", Properties.Resources.pRegAddr + ":", (ushort)0));
            Parameters.Add(new ParameterViewModel("PollSpeed", Properties.Resources.pPollSpeed + ":", eModbusPollingSpeed.Medium));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pSlaveAddr")]
        [LDescription("pSlaveAddrDescr")]
        public ushort SlaveAddr
        {
            get
            {
                return Parameters[0].Value;
            }
            set
            {
                if (value < 1 || value > 247)
                {
                    return;
                }
                // note preventing a loopback - if you don't set the value we don't change the values over and over
                if (Parameters[0].Value != value)
                {
                    Parameters[0].Value = value;
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pRegAddr")]
        [LDescription("pRegAddrDescr")]
        public ushort RegAddr
        {
            get
            {
                return Parameters[1].Value;
            }
            set
            {
                if (value < 0 || value > 65535)
                {
                    return;
                }
                // note preventing a loopback - if you don't set the value we don't change the values over and over
                if (Parameters[1].Value != value)
                {
                    Parameters[1].Value = value;
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pPollSpeed")]
        [LDescription("pPollSpeedDescr")]
        public eModbusPollingSpeed PollSpeed
        {
            get
            {
                return Parameters[2].Value;
            }
            set
            {
                if ((int)value < 0 || (int)value > 4)
                {
                    return;
                }
                // note preventing a loopback - if you don't set the value we don't change the values over and over
                if (Parameters[2].Value != value)
                {
                    Parameters[2].Value = value;
                }
            }
        }

    }
}

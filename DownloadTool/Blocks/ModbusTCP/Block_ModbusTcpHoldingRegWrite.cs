/*
 * Defines a diagram block that writes a value to a Modbus TCP holding register, with "Value" and
 * "Tr" input connectors and six editable settings. The constructor fills the Parameters list in a
 * fixed order, and each property reads and writes its setting by that position, from SlaveIP at
 * slot 0 to WritePeriod at slot 5. Property setters check the new value and silently ignore
 * anything out of range, keeping the old setting instead of throwing.
 */
using System.Net;
using Utils;

namespace DownloadTool.Blocks.ModbusTCP
{
    class Block_ModbusTcpHoldingRegWrite : NetworkModel.NodeViewModel 
    {
        /// <summary>
        /// UIName is static and shared by every instance; the constructor copies it into both Name
        /// and original_UIName.
        /// </summary>
        public static string UIName = Properties.Resources.blModbusTCPHoldingRW;

        public Block_ModbusTcpHoldingRegWrite()
        {
            Name = UIName;
            original_UIName = UIName;
            InputConnectors.Add(new NetworkModel.ConnectorViewModel("Value"));
            InputConnectors.Add(new NetworkModel.ConnectorViewModel("Tr"));
            Parameters.Add(new NetworkModel.ParameterViewModel("SlaveIP", Properties.Resources.pSlaveIPAddr + ":", "192.168.1.33"));
            Parameters.Add(new NetworkModel.ParameterViewModel("SlaveTcpPort", Properties.Resources.pSlaveTcpPort + ":", (ushort)502));
            Parameters.Add(new NetworkModel.ParameterViewModel("SlaveID", Properties.Resources.pSlaveID + ":", (ushort)255));
            Parameters.Add(new NetworkModel.ParameterViewModel("RegAddr", Properties.Resources.pRegAddr + ":", (ushort)0));
            Parameters.Add(new NetworkModel.ParameterViewModel("WriteFunction", Properties.Resources.pWriteFunction + ":", eModbusHRWriteFunction.FC06));
            Parameters.Add(new NetworkModel.ParameterViewModel("WritePeriod", Properties.Resources.pWritePeriodDescr + ":", (float)0.0));
        }
        /// <summary>
        /// Category and ReadOnly come from System.ComponentModel, so a property grid shows this and
        /// the following properties as editable entries under "Element".
        /// </summary>
        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pSlaveIPAddr")]
        [LDescription("pSlaveIPAddrDescr")]
        public string SlaveIP
        { 
            get
            {
                return Parameters[0].Value;
            }
            set 
            {
                // A null value, a value longer than 15 characters, or one that fails
                // Common.ValidateIPv4 is dropped without changing the stored address.
                if (value != null && value.Length <= 15 && Common.ValidateIPv4(value))
                {
                    IPAddress adr = IPAddress.Parse(value);
                    byte[] x = adr.GetAddressBytes();
                    if (x[0] > 0 && x[0] <= 255 && x[1] >= 0 && x[1] <= 255 && x[2] >= 0 && x[2] <= 255 && x[3] > 0 && x[3] < 255)
                        Parameters[0].Value = value;
                }
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pSlaveTcpPort")]
        [LDescription("pSlaveTcpPortDescr")]
        public ushort SlaveTcpPort
        {
            get
            {
                return Parameters[1].Value;
            }
            set
            {
                if (value < 0 || value > 65535)
                    return;

                // The value is assigned only when it differs, so setting the same port again
                // leaves Parameters[1] untouched.
                if (Parameters[1].Value != value)
                    Parameters[1].Value = value;
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pSlaveID")]
        [LDescription("pSlaveIDDescr")]
        public ushort SlaveID
        {
            get
            {
                return Parameters[2].Value;
            }
            set
            {
                // Unit IDs above 255, such as 300, are ignored, while 0 to 255 are stored.
                if (value < 0 || value > 255)
                    return;

                if (Parameters[2].Value != value)
                    Parameters[2].Value = value;
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pRegAddr")]
        [LDescription("pRegAddrDescr")]
        public ushort RegAddr
        {
            get
            {
                return Parameters[3].Value;
            }
            set
            {
                if (value < 0 || value > 65535)
                    return;

                if (Parameters[3].Value != value)
                    Parameters[3].Value = value;
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pWriteFunction")]
        [LDescription("pWriteFunctionDescr6")]
        public eModbusHRWriteFunction WriteFunction
        {
            get
            {
                return Parameters[4].Value;
            }
            set
            {
                // Only FC06 and FC16 are accepted; any other enum member leaves the current
                // function in place.
                if (value != eModbusHRWriteFunction.FC06 && value != eModbusHRWriteFunction.FC16)
                    return;

                if (Parameters[4].Value != value)
                    Parameters[4].Value = value;
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pWritePeriod")]
        [LDescription("pWritePeriodDescr")]
        public float WritePeriod
        {
            get
            {
                return Parameters[5].Value;
            }
            set
            {
                // Accepts 0 through 4294967 inclusive, a bound equal to the uint maximum
                // 4294967295 divided by 1000 and rounded down. Negative periods such as -1 are
                // ignored.
                if (value < 0 || value > 4294967) //max value of uint is 4 294 967 295
                    return;

                if (Parameters[5].Value != value)
                    Parameters[5].Value = value;
            }
        }
    }
}

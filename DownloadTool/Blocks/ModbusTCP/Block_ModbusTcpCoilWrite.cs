/*
 * Defines a diagram block that writes an incoming value to coils on a Modbus TCP slave. The
 * constructor adds one input connector and six parameters in a fixed order, and each property
 * reads and writes the parameter at the matching index, so reordering the Parameters.Add calls
 * would make the properties point at the wrong settings. Setters drop invalid values silently,
 * leaving the stored value unchanged, rather than throwing.
 */
using System.ComponentModel;
using System.Windows;
using NetworkModel;
using DownloadTool.Properties;
using Utils;
using System.Net;

namespace DownloadTool.Blocks.ModbusTCP
{
    class Block_ModbusTcpCoilWrite : NodeViewModel
    {
        /// <summary>
        /// Display name taken from localized resources; the constructor copies it into both Name
        /// and original_UIName.
        /// </summary>
        public static string UIName = DownloadTool.Properties.Resources.blModbusTCPCoilWrite;

        public Block_ModbusTcpCoilWrite()
        {
            Name = UIName;
            original_UIName = UIName;

            InputConnectors.Add(new ConnectorViewModel("Value"));
            Parameters.Add(new ParameterViewModel("SlaveIP", Resources.pSlaveIPAddr + ":", "192.168.1.33"));
            Parameters.Add(new ParameterViewModel("SlaveTcpPort", Resources.pSlaveTcpPort + ":", (ushort)502));
            Parameters.Add(new ParameterViewModel("SlaveID", Resources.pSlaveID + ":", (ushort)255));
            Parameters.Add(new ParameterViewModel("RegAddr", Resources.pRegAddr + ":", (ushort)0));
            Parameters.Add(new ParameterViewModel("WriteFunction", Resources.pWriteFunction + ":", eModbusCoilWriteFunction.FC05));
            Parameters.Add(new ParameterViewModel("WritePeriod", Resources.pWritePeriod + ":", (float)0));

        }


        [Category("Element")]
        [ReadOnly(false)]
        #region Proprietăţi
        [LDisplayName("pSlaveIPAddr")]
        [LDescription("pSlaveIPAddrDescr")]
        public string SlaveIP
        {
            get { return Parameters[0].Value; }
            set
            {
                // The input must be non-null, at most 15 characters long and pass
                // Common.ValidateIPv4 before it is parsed; otherwise the old address stays.
                if (value != null && value.Length <= 15 && Common.ValidateIPv4(value))
                {
                    IPAddress address = IPAddress.Parse(value);
                    byte[] addressBytes = address.GetAddressBytes();
                    if (addressBytes[0] <= 0 || addressBytes[0] > 255 ||
                        addressBytes[1] < 0 || addressBytes[1] > 255 ||
                        addressBytes[2] < 0 || addressBytes[2] > 255 ||
                        addressBytes[3] <= 0 || addressBytes[3] >= 255) return;

                    Parameters[0].Value = value;
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pSlaveTcpPort")]
        [LDescription("pSlaveTcpPortDescr")]
        public ushort SlaveTcpPort
        {
            get { return Parameters[1].Value; }
            set
            {
                if (value < 0 || value > 65535) return;

                // Writes only on a real change, so setting the current port again leaves the
                // parameter untouched.
                if (Parameters[1].Value != value)
                {
                    Parameters[1].Value = value;
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pSlaveID")]
        [LDescription("pSlaveIDDescr")]
        public ushort SlaveID
        {
            get { return Parameters[2].Value; }
            set
            {
                // Values above byte.MaxValue are dropped, so 247 is stored but 300 leaves the
                // previous ID in place.
                if (value < 0 || value > byte.MaxValue) return;

                if (Parameters[2].Value != value)
                {
                    Parameters[2].Value = value;
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pRegAddr")]
        [LDescription("pRegAddrDescr")]
        public ushort RegAddr
        {
            get { return Parameters[3].Value; }
            set
            {
                if (value < 0 || value > 65535) return;

                if (Parameters[3].Value != value)
                {
                    Parameters[3].Value = value;
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pWriteFunction")]
        [LDescription("pWriteFunctionDescr")]
        public eModbusCoilWriteFunction WriteFunction
        {
            get { return Parameters[4].Value; }
            set
            {
                // Only the Modbus single-coil FC05 and multiple-coil FC15 functions are accepted;
                // any other enum value is ignored.
                if (value != eModbusCoilWriteFunction.FC05 && value != eModbusCoilWriteFunction.FC15) return;

                if (Parameters[4].Value != value)
                {
                    Parameters[4].Value = value;
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pWritePeriod")]
        [LDescription("pWritePeriodDescr")]
        public float WritePeriod
        {
            get { return Parameters[5].Value; }
            set
            {
                // The period must lie from 0 to 4294967 inclusive; a negative value such as -1 is
                // ignored and the previous period stays.
                if (value < 0f || value > 4294967.000f) return;

                if (Parameters[5].Value != value)
                {
                    Parameters[5].Value = value;
                }
            }
        }
        #endregion
    }
}

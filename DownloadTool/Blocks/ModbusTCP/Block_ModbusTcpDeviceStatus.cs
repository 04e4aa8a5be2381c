/*
 * Defines a node-editor block that reports a Modbus TCP slave's communication state through one
 * output connector, labelled with the localized communication-error text. It carries only the
 * connection parameters: slave IP, TCP port and unit ID. The constructor creates them in that
 * order, and the properties read and write them by position. Each setter stores a value only if it
 * passes its check; anything else is dropped without error, and the old value stays.
 */
using System.Net;
using DownloadTool.Properties;
using NetworkModel;
using Utils;

namespace DownloadTool.Blocks.ModbusTCP
{
    class Block_ModbusTcpDeviceStatus : NodeViewModel
    {
        public static string UIName = Resources.blModbusTCPDeviceStatus;

        public Block_ModbusTcpDeviceStatus()
        {
            Name = UIName;
            original_UIName = UIName;

            OutputConnectors.Add(new ConnectorViewModel(Resources.mCommunicationError));

            Parameters.Add(new ParameterViewModel(nameof(SlaveIP), Resources.pSlaveIPAddr + ":", "192.168.1.33"));
            Parameters.Add(new ParameterViewModel(nameof(SlaveTcpPort), Resources.pSlaveTcpPort + ":", (ushort)502));
            // This insertion order fixes indices 0 to 2 used by the properties below; the unit ID
            // defaults to 255.
            Parameters.Add(new ParameterViewModel(nameof(SlaveID), Resources.pSlaveID + ":", (ushort)255)); //Unit identifier
        }

        #region Block Properties

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName(nameof(Resources.pSlaveIPAddr))]
        [LDescription(nameof(Resources.pSlaveIPAddrDescr))]
        public string SlaveIP {
            get { return Parameters[0].Value; }
            set {
                if (value != null && value.Length <= 15){ // "192.168.100.100"
                    // Validate IP string
                    if(Utils.Common.ValidateIPv4(value)) {
                        IPAddress ip = IPAddress.Parse(value);
                        byte[] addr = ip.GetAddressBytes();
                        if ((addr[0] > 0 && addr[0] <= 255) && (addr[1] >= 0 && addr[1] <= 255) && (addr[2] >= 0 && addr[2] <= 255) && (addr[3] > 0 && addr[3] < 255))
                            Parameters[0].Value = value;
                    }
                }
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName(nameof(Resources.pSlaveTcpPort))]
        [LDescription(nameof(Resources.pSlaveTcpPortDescr))]
        public ushort SlaveTcpPort {
            get { return Parameters[1].Value; }
            set {
                if (value < 0 || value > 65535) return;
                if (Parameters[1].Value != value)
                    Parameters[1].Value = value;
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName(nameof(Resources.pSlaveID))]
        [LDescription(nameof(Resources.pSlaveIDDescr))]
        public ushort SlaveID {
            get { return Parameters[2].Value; }
            set {
                // A value outside the one-byte range, such as 256, leaves the stored unit ID
                // unchanged.
                if (value < 0 || value > 255) return; // 255 - broadcast address
                if (Parameters[2].Value != value)
                    Parameters[2].Value = value;
            }
        }

        #endregion
    }
}

/*
 * Defines a Modbus TCP input register read block for the network model: one output connector named
 * Value and six parameters edited through the property grid. The constructor adds the parameters
 * in a fixed order, and each property reads and writes its parameter by position: slave IP, TCP
 * port, slave ID, register address, poll speed and data format. Setters silently drop out-of-range
 * values, keeping the previous value, and write only when the value differs.
 */
using System.ComponentModel;

using NetworkModel;
using Utils;

using DownloadTool.Properties;

namespace DownloadTool.Blocks.ModbusTCP
{
    class Block_ModbusTcpInputRegRead : NodeViewModel
    {
        // ========================================
        #region Static Constructors end Destructors

        public Block_ModbusTcpInputRegRead()
        {
            // The display name and original_UIName both start from the localized UIName.
            Name = UIName; original_UIName = UIName;
            
            this.OutputConnectors.Add(new ConnectorViewModel("Value"));

            // The order of these Add calls fixes the indexes used by the properties below;
            // inserting or reordering one shifts every later property onto the wrong parameter.
            Parameters.Add(new ParameterViewModel("SlaveIP", Resources.pSlaveIPAddr + ":", "192.168.1.33"));
            Parameters.Add(new ParameterViewModel("SlaveTcpPort", Resources.pSlaveTcpPort + ":", (ushort)502));
            Parameters.Add(new ParameterViewModel("SlaveID", Resources.pSlaveID + ":", (ushort)255));
            Parameters.Add(new ParameterViewModel("RegAddr", Resources.pRegAddr + ":", (ushort)0));
            Parameters.Add(new ParameterViewModel("PollSpeed", Resources.pPollSpeed + ":", eModbusPollingSpeed.Medium));
            Parameters.Add(new ParameterViewModel("Format", Resources.pFormat + ":", eModbusDataFormat.Unsigned16bit));
        }

        #endregion
        // ========================================

        public static string UIName = Resources.blModbusTCPInputRR;

        // ========================================

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pSlaveIPAddr", categoryLocalized: false)]
        [LDescription("pSlaveIPAddrDescr", categoryLocalized: false)]
        public string SlaveIP
        {
            get { return Parameters[0].Value; }
            // A new address is accepted only if it passes every check below; a rejected string is
            // ignored with no error, so the grid keeps showing the old value.
            set
            {
                if (value == null) return;
                // Fifteen characters is the longest dotted IPv4 form: four three-digit octets and
                // three dots.
                if (value.Length > 15) return;
                
                // Validate IPv4 address
                if (!Common.ValidateIPv4(value)) return;
                
                // Extract sub-addresses
                System.Net.IPAddress addr = System.Net.IPAddress.Parse(value);
                // For an IPv4 address GetAddressBytes returns four bytes, most significant octet
                // first.
                byte[] bytes = addr.GetAddressBytes();
                
                // Sanity check: ignore null and broadcast addresses
                if (bytes[0] > 0 && bytes[0] <= 255 &&
                    bytes[1] >= 0 && bytes[1] <= 255 &&
                    bytes[2] >= 0 && bytes[2] <= 255 &&
                    bytes[3] > 0 && bytes[3] < 255)
                {                    
                    // Reached only when the first octet is nonzero and the last lies between 1 and
                    // 254, so an address starting with 0 or ending in 0 or 255 is dropped.
                    Parameters[0].Value = value;
                }
            }
        }

       [Category("Element"), ReadOnly(false)]
        [LDisplayName("pSlaveTcpPort", categoryLocalized: false)]
        [LDescription("pSlaveTcpPortDescr", categoryLocalized: false)]
        public ushort SlaveTcpPort
        {
            get { return Parameters[1].Value; }
            set { if (value < 0 || value > ushort.MaxValue) return; if (Parameters[1].Value != value) Parameters[1].Value = value; }
        }

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pSlaveID", categoryLocalized: false)]
        [LDescription("pSlaveIDDescr", categoryLocalized: false)]
        public ushort SlaveID
        {
            get { return Parameters[2].Value; }
            // Values above 255 are ignored, so 300 leaves the slave ID unchanged.
            set { if (value < 0 || value > 255) return; if (Parameters[2].Value != value) Parameters[2].Value = value; }
        }

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pRegAddr", categoryLocalized: false)]
        [LDescription("pRegAddrDescr", categoryLocalized: false)]
        public ushort RegAddr
        {
            get { return Parameters[3].Value; }
            set { if (value < 0 || value > ushort.MaxValue) return; if (Parameters[3].Value != value) Parameters[3].Value = value; }
        }

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pPollSpeed", categoryLocalized: false)]
        [LDescription("pPollSpeedDescr")]
        public eModbusPollingSpeed PollSpeed
        {
            get { return Parameters[4].Value; }
            // Only values from 0 up to UltraHigh in the enum's numeric order are kept; an integer
            // cast to the enum that lies past UltraHigh is ignored.
            set { if (value < 0 || value > eModbusPollingSpeed.UltraHigh) return; if (Parameters[4].Value != value) Parameters[4].Value = value; }
        }

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pFormat", categoryLocalized: false)]
        [LDescription("pFormatDescr", categoryLocalized: false)]
        public eModbusDataFormat Format
        {
            get { return Parameters[5].Value; }
            // Same rule with Float as the upper bound of the accepted formats.
            set { if (value < 0 || value > eModbusDataFormat.Float) return; if (Parameters[5].Value != value) Parameters[5].Value = value; }
        }
        
    }
}

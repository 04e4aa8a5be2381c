/*
 * Defines a node block with one output connector, "Value", and six editable parameters for a
 * Modbus TCP slave and register. The constructor fills Parameters in a fixed order. Each property
 * below reads or writes one slot by its index, so the properties depend on that order. Setters
 * check the incoming value and silently ignore rejected input, which leaves the stored value
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.Net;
using NetworkModel;

namespace DownloadTool.Blocks.ModbusTCP
{
    class Block_ModbusTcpHoldingRegRead : NodeViewModel
    {
        public Block_ModbusTcpHoldingRegRead() : base()
        {
            // The static UIName is initialized before any instance exists, so both the display
            // name and the original name start from the same resource string.
            Name = UIName;
            original_UIName = UIName;
            OutputConnectors.Add(new ConnectorViewModel("Value"));

            // The order of these Add calls fixes the indices 0 to 5 that the properties use.
            // Inserting or reordering an entry would make the accessors read and write the wrong
            // parameters.
            Parameters.Add(new ParameterViewModel("SlaveIP", Properties.Resources.pSlaveIPAddr + ":", "192.168.1.33"));
            Parameters.Add(new ParameterViewModel("SlaveTcpPort", Properties.Resources.pSlaveTcpPort + ":", (UInt16)502));
            Parameters.Add(new ParameterViewModel("SlaveID", Properties.Resources.pSlaveID + ":", (UInt16)255));
            Parameters.Add(new ParameterViewModel("RegAddr", Properties.Resources.pRegAddr + ":", (UInt16)0));
            Parameters.Add(new ParameterViewModel("PollSpeed", Properties.Resources.pPollSpeed + ":", Utils.eModbusPollingSpeed.Medium));
            Parameters.Add(new ParameterViewModel("Format", Properties.Resources.pFormat + ":", Utils.eModbusDataFormat.Unsigned16bit));
            
        }

        [Category("Element")]
        [ReadOnly(false)]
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
                if ((value != null) && (value.Length <= 15))
                    if (Utils.Common.ValidateIPv4(value))
                    {
                        IPAddress SlaveIPax = IPAddress.Parse(value);
                        Byte[] address = SlaveIPax.GetAddressBytes();

                        if ((address[0] > 0) && (address[0] <= 255) &&
                        (address[1] >= 0) && (address[1] <= 255) &&
                        (address[2] >= 0) && (address[2] <= 255) &&
                        (address[3] > 0) && (address[3] < 255))
                            Parameters[0].Value = value;
                    }

            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pSlaveTcpPort")]
        [LDescription("pSlaveTcpPortDescr")]
        public UInt16 SlaveTcpPort
        {
            get
            {
                return Parameters[1].Value;
            }

            set
            {
                if ((value < 0) || (value > 65535)) return;

                // The value is written only when it differs, so assigning the current value again
                // does not touch the parameter.
                if (Parameters[1].Value != value)
                    Parameters[1].Value = value;
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pSlaveID")]
        [LDescription("pSlaveIDDescr")]
        public UInt16 SlaveID
        {
            get
            {
                return Parameters[2].Value;
            }

            set
            {
                // Only 0 to 255 is kept. Assigning 300, for example, leaves the previous ID, which
                // defaults to 255.
                if ((value < 0) || (value > 255)) return;

                if (Parameters[2].Value != value)
                    Parameters[2].Value = value;
            }
        }


        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pRegAddr")]
        [LDescription("pRegAddrDescr")]
        public UInt16 RegAddr
        {
            get
            {
                return Parameters[3].Value;
            }

            set
            {
                if ((value < 0) || (value > 65535)) return;

                if (Parameters[3].Value != value)
                    Parameters[3].Value = value;
            }
        }


        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pPollSpeed")]
        [LDescription("pPollSpeedDescr")]
        public Utils.eModbusPollingSpeed PollSpeed
        {
            get
            {
                return Parameters[4].Value;
            }

            set
            {
                // Any enum value whose underlying number is outside 0 to 4 is ignored.
                if ((value < 0) || (value > (Utils.eModbusPollingSpeed)4)) return;

                if (Parameters[4].Value != value)
                    Parameters[4].Value = value;
            }
        }


        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pFormat")]
        [LDescription("pFormatDescr")]
        public Utils.eModbusDataFormat Format
        {
            get
            {
                return Parameters[5].Value;
            }

            set
            {
                // Only underlying values 0 and 1 are accepted. Any other format value is discarded
                // and the current format stays.
                if ((value < 0) || ((int)value > 1))
                {
                    return;
                }

                if (Parameters[5].Value != value)
                    Parameters[5].Value = value;
            }
        }

        /// <summary>
        /// Supplies the block's display name, which the constructor reads into Name and
        /// original_UIName.
        /// </summary>
        public static string UIName = Properties.Resources.blModbusTCPHoldingRR;
    }
}

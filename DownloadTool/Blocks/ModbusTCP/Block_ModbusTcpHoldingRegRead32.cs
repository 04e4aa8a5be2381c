/*
 * Defines a diagram block that reads a 32-bit value from Modbus TCP holding registers and exposes
 * it through one output connector, "Value". The constructor fills the inherited Parameters list in
 * a fixed order, and each property reads and writes its parameter by position in that list, so the
 * two must stay in step. Setters drop input outside the accepted range by returning without any
 * change. The numeric and enum setters also write only when the value differs.
 */
using System.Net;
using NetworkModel;
using System.ComponentModel;
using Utils;

namespace DownloadTool.Blocks.ModbusTCP
{
    class Block_ModbusTcpHoldingRegRead32 : NodeViewModel
    {
        /// <summary>
        /// Static and read from resources; the constructor copies it into both Name and
        /// original_UIName.
        /// </summary>
        public static string UIName = Properties.Resources.blModbusTCPHoldingRR32;

        //==============================================================================

        public Block_ModbusTcpHoldingRegRead32()
        {
            Name = UIName;
            original_UIName = UIName;

            OutputConnectors.Add(new ConnectorViewModel("Value"));

            // The order of these Add calls fixes indexes 0 to 6, which the properties below use.
            // Inserting or reordering a parameter shifts every getter and setter. Defaults are
            // port 502, slave ID 255 and register 0.
            Parameters.Add(new ParameterViewModel("SlaveIP", Properties.Resources.pSlaveIPAddr + ":", "192.168.1.33"));
            Parameters.Add(new ParameterViewModel("SlaveTcpPort", Properties.Resources.pSlaveTcpPort + ":", (ushort)502));
            Parameters.Add(new ParameterViewModel("SlaveID", Properties.Resources.pSlaveID + ":", (ushort)255));
            Parameters.Add(new ParameterViewModel("RegAddr", Properties.Resources.pRegAddr + ":", (ushort)0));
            Parameters.Add(new ParameterViewModel("PollSpeed", Properties.Resources.pPollSpeed + ":", eModbusPollingSpeed.Medium));
            Parameters.Add(new ParameterViewModel("Format", Properties.Resources.pFormatModbus32 + ":", eModbus32BitDataFormat.IEEE_Float32bit));
            Parameters.Add(new ParameterViewModel("ByteOrder", Properties.Resources.pByteOrderModbus32 + ":", eModbus32BitByteOrder.LE_ByteSwap));
        }

        //==============================================================================

        #region [Properties]

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pSlaveIPAddr")]
        [LDescription("pSlaveIPAddrDescr")]
        public string SlaveIP
        {
            get { return Parameters[0].Value; }
            set
            {
                // len stays -1 for null, so the next test turns a null assignment into a silent
                // no-op.
                int len = -1;
                if (value != null)
                    len = value.Length;
                if ((len < 0) || (len > 15))
                    return;
                if (!Utils.Common.ValidateIPv4(value))
                    return;
                // Parse runs only after the validator has passed. GetAddressBytes gives four bytes
                // for an IPv4 address, and the indexing below relies on that.
                IPAddress ipA = IPAddress.Parse(value);
                byte[] bytesA = ipA.GetAddressBytes();
                if ((bytesA[0] <= 0) || (bytesA[0] > 255) ||
                    (bytesA[1] < 0) || (bytesA[1] > 255) ||
                    (bytesA[2] < 0) || (bytesA[2] > 255) ||
                    (bytesA[3] <= 0) || (bytesA[3] >= 255))
                    return;

                // The original text is stored, not the parsed address.
                Parameters[0].Value = value;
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
                if ((value < 0) || (value > 65535))
                    return;
                // Assigning only on a change leaves the parameter untouched when the same value is
                // set again.
                if (Parameters[1].Value != value)
                    Parameters[1].Value = value;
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
                // The slave ID is a ushort, but only 0 to 255 is kept. A value of 300 is ignored
                // and the previous ID remains.
                if ((value < 0) || (value > 255))
                    return;
                if (Parameters[2].Value != value)
                    Parameters[2].Value = value;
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
                if ((value < 0) || (value > 65535))
                    return;
                if (Parameters[3].Value != value)
                    Parameters[3].Value = value;
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pPollSpeed")]
        [LDescription("pPollSpeedDescr")]
        public eModbusPollingSpeed PollSpeed
        {
            get { return Parameters[4].Value; }
            set
            {
                // The int cast limits the enum to 0 through 4, so an undefined numeric value such
                // as 7 is dropped.
                if (((int)value < 0) || ((int)value > 4))
                    return;
                if (Parameters[4].Value != value)
                    Parameters[4].Value = value;
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pFormatModbus32")]
        [LDescription("pFormatModbus32Descr")]
        public eModbus32BitDataFormat Format
        {
            get { return Parameters[5].Value; }
            set
            {
                // Only numeric values 0 through 2 are accepted for the data format.
                if (((int)value < 0) || ((int)value > 2))
                    return;
                if (Parameters[5].Value != value)
                    Parameters[5].Value = value;
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pByteOrderModbus32")]
        [LDescription("pByteOrderModbus32Descr")]
        public eModbus32BitByteOrder ByteOrder
        {
            get { return Parameters[6].Value; }
            set
            {
                // Only numeric values 0 through 3 are accepted for the byte order.
                if (((int)value < 0) || ((int)value > 3))
                    return;
                if (Parameters[6].Value != value)
                    Parameters[6].Value = value;
            }
        }


        #endregion
    }
}

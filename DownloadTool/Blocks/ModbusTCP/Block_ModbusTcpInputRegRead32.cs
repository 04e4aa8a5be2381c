/*
 * Defines a diagram block that reads a 32-bit value from the input registers of a Modbus TCP slave
 * and exposes it on a single output connector named "Value". The constructor fills the inherited
 * Parameters list with seven settings, and each property reads or writes one of them by fixed
 * position. Setters check the incoming value and ignore it without error when it fails, so a
 * rejected edit leaves the stored setting unchanged.
 */
using Microsoft.CSharp.RuntimeBinder;
using NetworkModel;
using System;
using System.ComponentModel;

using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using Utils;

namespace DownloadTool.Blocks.ModbusTCP
{
    class Block_ModbusTcpInputRegRead32 : NodeViewModel
    {
        // -----------------
        #region constructor
        public static string UIName = Properties.Resources.blModbusTCPInputRR32;
        public Block_ModbusTcpInputRegRead32()
        {
            Name = UIName;
            original_UIName = UIName;
            // The block has no input connectors, only this one output carrying the value that is
            // read.
            OutputConnectors.Add(new ConnectorViewModel("Value"));

            // Add custom Parameters
            Parameters.Add(new ParameterViewModel("SlaveIP", Properties.Resources.pSlaveIPAddr + ":", "192.168.1.33"));
            // The order of these Add calls fixes the indexes 0 to 6 that the properties use, so
            // reordering or inserting a parameter shifts every property onto the wrong setting.
            // The default 502 is the standard Modbus TCP port.
            Parameters.Add(new ParameterViewModel("SlaveTcpPort", Properties.Resources.pSlaveTcpPort + ":", (ushort)502));
            // The default 255 is the highest ID that the SlaveID setter accepts.
            Parameters.Add(new ParameterViewModel("SlaveID", Properties.Resources.pSlaveID + ":", (ushort)255));
            Parameters.Add(new ParameterViewModel("RegAddr", Properties.Resources.pRegAddr + ":", (ushort)0));
            Parameters.Add(new ParameterViewModel("PollSpeed", Properties.Resources.pPollSpeed + ":", eModbusPollingSpeed.Medium));
            Parameters.Add(new ParameterViewModel("Format", Properties.Resources.pFormatModbus32 + ":", eModbus32BitDataFormat.IEEE_Float32bit));
            Parameters.Add(new ParameterViewModel("ByteOrder", Properties.Resources.pByteOrderModbus32 + ":", eModbus32BitByteOrder.LE_ByteSwap));

        }


        #endregion
        //---------------------
        #region properties
        /// <summary>
        /// HOST IP address of Modbus slave device
        /// </summary>
        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pSlaveIPAddr")]
        [LDescription("pSlaveIPAddrDescr")]
        public string SlaveIP
        {
            get { return Parameters[0].Value; }
            set
            {
                if (value != null && value.Length <= 15 && Utils.Common.ValidateIPv4(value))
                {
                    // Validate that the address is in proper range
                    System.Net.IPAddress check = System.Net.IPAddress.Parse(value);
                    byte[] bytes = check.GetAddressBytes();
                    if (bytes[0] > 0 && bytes[0] <= 255 &&
                        bytes[1] >= 0 && bytes[1] <= 255 &&
                        bytes[2] >= 0 && bytes[2] <= 255 &&
                        bytes[3] > 0 && bytes[3] < 255)
                    {
                        // Unlike the other setters, this one writes even when the new text equals
                        // the stored one.
                        Parameters[0].Value = value;
                    }
                }
            }
        }

        /// <summary>
        /// TCP port of Modbus slave device
        /// </summary>
        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pSlaveTcpPort")]
        [LDescription("pSlaveTcpPortDescr")]
        public ushort SlaveTcpPort
        {
            get { return Parameters[1].Value; }
            set
            {
                // A ushort always lies in 0 to 65535, so in practice the write happens whenever
                // the value differs from the stored port.
                if (value >= 0x0 && value <= 0xffff && Parameters[1].Value != value)
                    Parameters[1].Value = value;
            }
        }

        /// <summary>
        /// Modbus slave id
        /// </summary>
        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pSlaveID")]
        [LDescription("pSlaveIDDescr")]
        public ushort SlaveID
        {
            get { return Parameters[2].Value; }
            set
            {
                // Although the type is ushort, only 0 to 255 is kept, so for example 300 is
                // discarded.
                if (value >= 0x0 && value <= 0xff && Parameters[2].Value != value)
                    Parameters[2].Value = value;
            }
        }

        /// <summary>
        /// Input register address of Modbus slave device
        /// </summary>
        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pRegAddr")]
        [LDescription("pRegAddrDescr")]
        public ushort RegAddr
        {
            get { return Parameters[3].Value; }
            set
            {
                // Any ushort passes the range test, so any new register address is written when it
                // differs from the stored one.
                if (value >= 0x0 && value <= 0xffff && Parameters[3].Value != value)
                    Parameters[3].Value = value;
            }
        }

        /// <summary>
        /// Modbus Polling Speed (after timeout interval is elpased device will be marked offline)
        /// </summary>
        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pPollSpeed")]
        [LDescription("pPollSpeedDescr")]
        public eModbusPollingSpeed PollSpeed
        {
            get { return Parameters[4].Value; }
            set
            {
                // The check uses the enum's integer value, so a cast number outside 0 to 4 is
                // ignored.
                if ((int)value >= 0 && (int)value <= 4 && Parameters[4].Value != value)
                    Parameters[4].Value = value;
            }
        }

        /// <summary>
        /// Data format of the 32-bit value
        /// </summary>
        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pFormatModbus32")]
        [LDescription("pFormatModbus32Descr")]
        public eModbus32BitDataFormat Format
        {
            get { return Parameters[5].Value; }
            set
            {
                // The check uses the integer value of the format, and only 0 to 2 is accepted.
                if ((int)value >= 0 && (int)value <= 2 && Parameters[5].Value != value)
                    Parameters[5].Value = value;
            }
        }

        /// <summary>
        /// Byte order of the 32-bit value
        /// </summary>
        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pByteOrderModbus32")]
        [LDescription("pByteOrderModbus32Descr")]
        public eModbus32BitByteOrder ByteOrder
        {
            get { return Parameters[6].Value; }
            set
            {
                // The check uses the integer value of the byte order, and only 0 to 3 is stored.
                if ((int)value >= 0 && (int)value <= 3 && Parameters[6].Value != value)
                    Parameters[6].Value = value;
            }
        }


        #endregion

    }
}

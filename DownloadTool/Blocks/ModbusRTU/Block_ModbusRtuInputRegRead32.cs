/*
 * Defines a diagram block that reads a 32-bit value from Modbus RTU input registers. It has no
 * inputs and one "Value" output. Its five settings are stored in the Parameters list. Each typed
 * property reads and writes its parameter by a fixed index, so the Add order in the constructor
 * must stay in step with those indexes. Every setter silently ignores values outside its accepted
 * range and writes only when the value actually changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using NetworkModel;
using Utils;
using DownloadTool.Properties;

namespace DownloadTool.Blocks.ModbusRTU
{
    class Block_ModbusRtuInputRegRead32 : NodeViewModel
    {
        //Name
        public static String UIName = Resources.blModbusRTUInputRR32;

        //Input & Output Count
        private int InputsCount = 0;
        private int OutputsCount = 1;
        
        public Block_ModbusRtuInputRegRead32()
        {
            Name = UIName;
            original_UIName = UIName;

            OutputConnectors.Add(new ConnectorViewModel("Value"));

            // The insertion order fixes the indexes: SlaveAddr 0, RegAddr 1, PollSpeed 2, Format
            // 3, ByteOrder 4.
            Parameters.Add(new ParameterViewModel("SlaveAddr", Resources.pSlaveAddr + ":", (UInt16)1));
            Parameters.Add(new ParameterViewModel("RegAddr", Resources.pRegAddr + ":", (UInt16)0));
            Parameters.Add(new ParameterViewModel("PollSpeed", Resources.pPollSpeed + ":", eModbusPollingSpeed.Medium));
            Parameters.Add(new ParameterViewModel("Format", Resources.pFormatModbus32 + ":", eModbus32BitDataFormat.IEEE_Float32bit));
            Parameters.Add(new ParameterViewModel("ByteOrder", Resources.pByteOrderModbus32 + ":", eModbus32BitByteOrder.LE_ByteSwap));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pSlaveAddr")]
        [LDescription("pSlaveAddrDescr")]
        public UInt16 SlaveAddr {
            get { return Parameters[0].Value; }
            set
            {
                // Only slave addresses 1 to 247 are kept. For example, assigning 0 or 248 returns
                // early and leaves the previous address in place.
                if ((value < 1) || (value > 247)) return;
                if (Parameters[0].Value != value) Parameters[0].Value = value;
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pRegAddr")]
        [LDescription("pRegAddrDescr")]
        public UInt16 RegAddr
        {
            get { return Parameters[1].Value; }
            set
            {
                if ((value < 0) || (value > 65535)) return;
                if (Parameters[1].Value != value) Parameters[1].Value = value;
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pPollSpeed")]
        [LDescription("pPollSpeedDescr")]
        public eModbusPollingSpeed PollSpeed
        {
            get { return Parameters[2].Value; }
            set
            {
                // Enum values are compared numerically, so an integer cast to the enum outside the
                // VerySlow to UltraHigh span is discarded.
                if ((value < eModbusPollingSpeed.VerySlow) || (value > eModbusPollingSpeed.UltraHigh)) return;
                if (Parameters[2].Value != value) Parameters[2].Value = value;
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pFormatModbus32")]
        [LDescription("pFormatModbus32Descr")]
        public eModbus32BitDataFormat Format
        {
            get { return Parameters[3].Value; }
            set
            {
                // Accepts only formats numerically between UnsignedInt32bit and IEEE_Float32bit
                // inclusive.
                if ((value < eModbus32BitDataFormat.UnsignedInt32bit) || (value > eModbus32BitDataFormat.IEEE_Float32bit)) return;
                if (Parameters[3].Value != value) Parameters[3].Value = value;
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pByteOrderModbus32")]
        [LDescription("pByteOrderModbus32Descr")]
        public eModbus32BitByteOrder ByteOrder
        {
            get { return Parameters[4].Value; }
            set
            {
                // Accepts only byte orders numerically between Normal_Order and LE_WordSwap
                // inclusive. The default LE_ByteSwap is set in the constructor, not here.
                if ((value < eModbus32BitByteOrder.Normal_Order) || (value > eModbus32BitByteOrder.LE_WordSwap)) return;
                if (Parameters[4].Value != value) Parameters[4].Value = value;
            }
        }
    }
}

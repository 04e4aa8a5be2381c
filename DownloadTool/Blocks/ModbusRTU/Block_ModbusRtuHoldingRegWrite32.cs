/*
 * Models a block that writes a 32-bit value to a Modbus RTU holding register, with a "Value"
 * input, a "Tr" input and no outputs. The constructor fills five parameters: slave address,
 * register address, data format, byte order and write period. Each property below reads or writes
 * one of them by a fixed index. The setters check the range first and drop out-of-range input
 * without any error, leaving the stored value as it was.
 */
using NetworkModel;
using System;

namespace DownloadTool.Blocks.ModbusRTU
{
    class Block_ModbusRtuHoldingRegWrite32 : NodeViewModel
    {
        public static string UIName = Properties.Resources.blModbusRTUHoldingRW32;
        int InputsCount = 2;
        int OutputsCount = 0;
        public Block_ModbusRtuHoldingRegWrite32()
        {
            Name = UIName;
            original_UIName = UIName;

            InputConnectors.Add(new ConnectorViewModel("Value"));
            InputConnectors.Add(new ConnectorViewModel("Tr"));

            // The properties read Parameters[0] through [4] in the order of these adds, and each
            // getter unboxes to the type boxed here, so reordering the adds would mismatch the
            // casts and throw.
            Parameters.Add(new ParameterViewModel("SlaveAddr", Properties.Resources.pSlaveAddr + ":", (UInt16)1));
            Parameters.Add(new ParameterViewModel("RegAddr", Properties.Resources.pRegAddr + ":", (UInt16)0));
            Parameters.Add(new ParameterViewModel("Format", Properties.Resources.pFormatModbus32 + ":", Utils.eModbus32BitDataFormat.IEEE_Float32bit));
            Parameters.Add(new ParameterViewModel("ByteOrder", Properties.Resources.pByteOrderModbus32 + ":", Utils.eModbus32BitByteOrder.LE_ByteSwap));
            Parameters.Add(new ParameterViewModel("WritePeriod", Properties.Resources.pWritePeriodDescr + ":", (float)0.0));
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pSlaveAddr")]
        [LDescription("pSlaveAddrDescr")]
        public UInt16 SlaveAddr
        {
            get { return (UInt16)Parameters[0].Value; }
            set
            {
                // Slave addresses from 0 to 247 are accepted; 248, for example, returns without
                // changing the parameter.
                if (value < 0 || value > 247) return;
                if (Parameters[0].Value != value) { Parameters[0].Value = value; }
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pRegAddr")]
        [LDescription("pRegAddrDescr")]
        public UInt16 RegAddr
        {
            get { return (UInt16)Parameters[1].Value; }
            set
            {
                if (value < 0 || value > 65535) return;
                if (Parameters[1].Value != value) { Parameters[1].Value = value; }
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pFormatModbus32")]
        [LDescription("pFormatModbus32Descr")]
        public Utils.eModbus32BitDataFormat Format
        {
            get { return (Utils.eModbus32BitDataFormat)Parameters[2].Value; }
            set
            {
                // Only the enum values 0 to 2 are kept; a value cast from 3 is ignored.
                if ((Int32)value < 0 || (Int32)value > 2) return;
                if (Parameters[2].Value != value) { Parameters[2].Value = value; }
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pByteOrderModbus32")]
        [LDescription("pByteOrderModbus32Descr")]
        public Utils.eModbus32BitByteOrder ByteOrder
        {
            get { return (Utils.eModbus32BitByteOrder)Parameters[3].Value; }
            set
            {
                // Byte order accepts four values, 0 through 3; anything else leaves the current
                // order in place.
                if ((Int32)value < 0 || (Int32)value > 3) return;
                if (Parameters[3].Value != value) { Parameters[3].Value = value; }
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pWritePeriod")]
        [LDescription("pWritePeriodDescr")]
        public float WritePeriod
        {
            get { return (float)Parameters[4].Value; }
            set
            {
                // Negative periods and periods above 4294967 are rejected; 0.0, the value set in
                // the constructor, passes.
                if (value < 0 || value > 4294967) return;
                if (Parameters[4].Value != value) { Parameters[4].Value = value; }
            }
        }
    }
}

/*
 * Defines a diagram block with two inputs, Value and Tr, and no outputs. It is configured by a
 * slave address, a register address, a write function and a write period. Each property reads and
 * writes one fixed slot of Parameters. SlaveAddr uses slot 0, RegAddr slot 1, WriteFunction slot 2
 * and WritePeriod slot 3, so the constructor must add the parameters in that order. Each setter
 * drops a rejected value and keeps the stored one.
 */
using NetworkModel;
using System.ComponentModel;

namespace DownloadTool.Blocks.ModbusRTU
{
    class Block_ModbusRtuHoldingRegWrite : NodeViewModel
    {
        public static string UIName = Properties.Resources.blModbusRTUHoldingRW;

        int InputsCount = 2;
        int OutputsCount = 0;

        public Block_ModbusRtuHoldingRegWrite()
        {
            Name = UIName;
            original_UIName = UIName;

            InputConnectors.Add(new ConnectorViewModel("Value"));
            InputConnectors.Add(new ConnectorViewModel("Tr"));


            // Each default is boxed as the exact type its getter casts to (ushort, the enum,
            // float), because an unboxing cast to any other type would throw.
            Parameters.Add(new ParameterViewModel("SlaveAddr", Properties.Resources.pSlaveAddr + ":", (ushort)1));
            Parameters.Add(new ParameterViewModel("RegAddr", Properties.Resources.pRegAddr + ":", (ushort)0));
            Parameters.Add(new ParameterViewModel("WriteFunction", Properties.Resources.pWriteFunction + ":", Utils.eModbusHRWriteFunction.FC06));
            Parameters.Add(new ParameterViewModel("WritePeriod", Properties.Resources.pWritePeriodDescr + ":", (float)0));
        }


        #region Block parameters
        [Category("Element"),
        ReadOnly(false),
        LDisplayName("pSlaveAddr"),
        LDescription("pSlaveAddrDescr")]
        public ushort SlaveAddr
        {
            get
            {
                return (ushort)(Parameters[0].Value);
            }

            set
            {
                // A ushort is never below 0, so this setter accepts 0 through 247, while the
                // device-status block starts at 1.
                if (value < 0 || value > 247) return;
                if (Parameters[0].Value != value)
                    Parameters[0].Value = value;
            }
        }

        [Category("Element"),
        ReadOnly(false),
        LDisplayName("pRegAddr"),
        LDescription("pRegAddrDescr")]
        public ushort RegAddr
        {
            get
            {
                return (ushort)(Parameters[1].Value);
            }

            set
            {
                // Both bounds match the limits of ushort, so every value passes and only the
                // change check below has any effect.
                if (value < 0 || value > 65535) return;
                if (Parameters[1].Value != value)
                    Parameters[1].Value = value;
            }
        }

        [Category("Element"),
        ReadOnly(false),
        LDisplayName("pWriteFunction"),
        LDescription("pWriteFunctionDescr6")]
        public Utils.eModbusHRWriteFunction WriteFunction
        {
            get
            {
                return (Utils.eModbusHRWriteFunction)(Parameters[2].Value);
            }

            set
            {
                // Only FC06 and FC16 are kept; any other member of the enum leaves the stored
                // function unchanged.
                if (value != Utils.eModbusHRWriteFunction.FC06 && value != Utils.eModbusHRWriteFunction.FC16) return;
                if (Parameters[2].Value != value)
                    Parameters[2].Value = value;
            }
        }

        [
        Category("Element"),
        ReadOnly(false),
        LDisplayName("pWritePeriod"),
        LDescription("pWritePeriodDescr")]
        public float WritePeriod
        {
            get
            {
                return (float)(Parameters[3].Value);
            }

            set
            {
                // Negative periods and periods above 4294967 are ignored; for example, -1 or
                // 5000000 leaves the current period in place.
                if (value < 0 || value > 4294967f) return;
                if (Parameters[3].Value != value)
                    Parameters[3].Value = value;
            }
        }
        #endregion
    }
}

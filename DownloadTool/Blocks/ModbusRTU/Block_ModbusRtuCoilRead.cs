/*
 * Defines a diagram block for reading a Modbus RTU coil, with one output connector named Value and
 * three settings kept in the inherited Parameters list. The Element properties expose those
 * settings to a property grid by position in that list, so they depend on the order in which the
 * constructor adds them.
 */
using NetworkModel;
using System.CodeDom;
using System.Windows;

namespace DownloadTool.Blocks.ModbusRTU
{
    class Block_ModbusRtuCoilRead : NodeViewModel
    {
        int InputsCount = 0;
        int OutputsCount = 1;
        
        public static string UIName = Properties.Resources.blModbusRTUCoilRead;
        public Block_ModbusRtuCoilRead()
        {
            Name = UIName;
            original_UIName = UIName;
            OutputConnectors.Add(new ConnectorViewModel("Value"));

            // SlaveAddr, RegAddr and PollSpeed use indices 0, 1 and 2 from the order of these
            // adds, so reordering them breaks those properties.
            Parameters.Add(new ParameterViewModel("SlaveAddr", Properties.Resources.pSlaveAddr + ":", (ushort)1));
            Parameters.Add(new ParameterViewModel("RegAddr", Properties.Resources.pRegAddr + ":", (ushort)0));
            Parameters.Add(new ParameterViewModel("PollSpeed", Properties.Resources.pPollSpeed + ":", Utils.eModbusPollingSpeed.Medium));
        }


        #region [<Element>]

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pSlaveAddr")]
        [LDescription("pSlaveAddrDescr")]     // Slave address
        public ushort SlaveAddr
        {
            get
            {
                return Parameters[0].Value;
            }
            set
            {
                // Addresses outside 1 to 247 are dropped without error and the old value stays, so
                // 0 or 248 changes nothing.
                if (value < 1 || value > 247) return;
                // Writes only when the value differs, so assigning the same address again leaves
                // the parameter untouched.
                if (Parameters[0].Value != value) Parameters[0].Value = value;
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
                return Parameters[1].Value;
            }
            set
            {
                if (value < 0 || value > 65535) return;

                if (Parameters[1].Value != value) Parameters[1].Value = value;
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pPollSpeed")]
        [LDescription("pPollSpeedDescr")]
        public Utils.eModbusPollingSpeed PollSpeed
        {
            get
            {
                return Parameters[2].Value;
            }
            set
            {
                // Only enum values whose numbers lie from 0 to 4 are stored, and any other cast
                // integer is ignored.
                if ((int)value < 0 || (int)value > 4) return;

                if (Parameters[2].Value != value) Parameters[2].Value = value;
            }
        }

        #endregion
    }
}

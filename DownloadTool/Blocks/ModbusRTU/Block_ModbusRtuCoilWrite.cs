/*
 * Defines a diagram block that writes Modbus RTU coils. The constructor registers one "Value"
 * input connector and four configuration parameters in a fixed order. The typed properties shown
 * in the property grid read and write those parameters by their list index. Each setter silently
 * ignores a value outside its allowed range or enum choice and keeps the stored value.
 */
using System;
using System.ComponentModel;

namespace DownloadTool.Blocks.ModbusRTU
{
    class Block_ModbusRtuCoilWrite : NetworkModel.NodeViewModel
    {
        public static string UIName = Properties.Resources.blModbusRTUCoilWrite;
        private int InputsCount = 1;
        private int OutputsCount = 0;
        //constructor
        public Block_ModbusRtuCoilWrite()
        {
            //Set defaults
            Name  = UIName;
            original_UIName = UIName;
            //
            //Add the input and output connectors (some blocks don't have any output connectors)
            InputConnectors.Add(new NetworkModel.ConnectorViewModel("Value"));
            //
            //configuration constants
            Parameters.Add(new NetworkModel.ParameterViewModel("SlaveAddr", Properties.Resources.pSlaveAddr+":", (ushort)1));                     //0
            // The index noted at the end of each Add line is the one the properties below use, so
            // reordering or inserting parameters would make the getters read the wrong entry.
            Parameters.Add(new NetworkModel.ParameterViewModel("RegAddr", Properties.Resources.pRegAddr + ":", (ushort)0));                        //1
            // The default FC05 is one of the only two values the WriteFunction setter accepts.
            Parameters.Add(new NetworkModel.ParameterViewModel("WriteFunction", Properties.Resources.pWriteFunction + ":", Utils.eModbusCoilWriteFunction.FC05));     //2
            Parameters.Add(new NetworkModel.ParameterViewModel("WritePeriod", Properties.Resources.pWritePeriod+":", 0.0f));                        //3
         //
        }

        #region Properties
        //
        [Category("Element"), ReadOnly(false), LDisplayName("pSlaveAddr"), LDescription("pSlaveAddrDescr")]
        public UInt16 SlaveAddr
        {
            // The cast assumes the parameter still holds a boxed ushort, as added in the
            // constructor; any other stored type would throw InvalidCastException.
            get { return (UInt16)Parameters[0].Value; }
            // For example, assigning 300 keeps the previous address, while any value from 0
            // through 247 is stored.
            set { if ((value >= 0) && (value <= 247)) { if (Parameters[0].Value != value) Parameters[0].Value = value; } }
        }
        //
        [Category("Element"), ReadOnly(false), LDisplayName("pRegAddr"), LDescription("pRegAddrDescr")]
        public UInt16 RegAddr
        {
            get { return (UInt16)Parameters[1].Value; }
            set { if ((value >= 0) && (value <= 65535)) { if (Parameters[1].Value != value) Parameters[1].Value = value; } }
        }
        //
        [Category("Element"), ReadOnly(false), LDisplayName("pWriteFunction"), LDescription("pWriteFunctionDescr")]
        public Utils.eModbusCoilWriteFunction WriteFunction
        {
            get { return (Utils.eModbusCoilWriteFunction)Parameters[2].Value; }
            // Any enum value other than FC05 or FC15 is dropped without an error.
            set { if ((value == Utils.eModbusCoilWriteFunction.FC05) || (value == Utils.eModbusCoilWriteFunction.FC15)) { if (Parameters[2].Value != value) Parameters[2].Value = value; } }
        }
        //
        [Category("Element"), ReadOnly(false), LDisplayName("pWritePeriod"), LDescription("pWritePeriodDescr")]
        public float WritePeriod
        {
            get { return (float)Parameters[3].Value; }
            // A period such as -1.0, or anything above 4294967.0, is ignored; 0.0 is the
            // constructor's default.
            set { if ((value >= 0.0f) && (value <= 4294967.0f)) { if (Parameters[3].Value != value) Parameters[3].Value = value; } }
        }
        #endregion
    }
}

/*
 * Defines a diagram block that reads a Modbus RTU holding register and exposes one output
 * connector named "Value". The constructor builds four parameters in a fixed order. Each property
 * reads and writes its parameter by list index. Each setter drops values outside its allowed
 * range, and values equal to the stored one, without writing anything.
 */
using DownloadTool.Properties;
using NetworkModel;
using Utils;

namespace DownloadTool.Blocks.ModbusRTU {
    class Block_ModbusRtuHoldingRegRead : NodeViewModel {

        /// <summary>
        /// The shared label becomes both Name and original_UIName for every new instance.
        /// </summary>
        public static string UIName = Resources.blModbusRTUHoldingRR;
        private int InputsCount = 0;
        private int OutputsCount = 1;

        public Block_ModbusRtuHoldingRegRead() {

            this.Name = UIName;
            original_UIName = UIName;

            OutputConnectors.Add(new ConnectorViewModel("Value"));
            // The order of these Add calls sets the indices the properties use: SlaveAddr 0,
            // RegAddr 1, PollSpeed 2, Format 3. Reordering them makes each property read a
            // different parameter.
            Parameters.Add(new ParameterViewModel("SlaveAddr", Resources.pSlaveAddr + ":", (ushort)1));
            Parameters.Add(new ParameterViewModel("RegAddr", Resources.pRegAddr + ":", (ushort)0));
            Parameters.Add(new ParameterViewModel("PollSpeed", Resources.pPollSpeed + ":", eModbusPollingSpeed.Medium));
            Parameters.Add(new ParameterViewModel("Format", Resources.pFormat + ":", eModbusDataFormat.Unsigned16bit));
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pSlaveAddr")]
        [LDescription("pSlaveAddrDescr")]
        public ushort SlaveAddr {
            get { return Parameters[0].Value; }
            set {
                // Only addresses 1 through 247 are stored. For example, 0 or 248 returns early and
                // leaves the previous address in place.
                if (value < 1 || value > 247) return;
                if (Parameters[0].Value == value) return;
                Parameters[0].Value = value;
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pRegAddr")]
        [LDescription("pRegAddrDescr")]
        public ushort RegAddr {
            get { return Parameters[1].Value; }
            set {
                if (value < 0 || value > 65535) return;
                if (Parameters[1].Value == value) return;
                Parameters[1].Value = value;
            }
        }


        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pPollSpeed")]
        [LDescription("pPollSpeedDescr")]
        public eModbusPollingSpeed PollSpeed {
            get { return Parameters[2].Value; }
            set {
                // The enum is compared by its underlying value, so only members from 0 up to
                // UltraHigh are accepted.
                if (value < 0 || value > eModbusPollingSpeed.UltraHigh) return;
                if (Parameters[2].Value == value) return;
                Parameters[2].Value = value;
            }
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pFormat")]
        [LDescription("pFormatDescr")]
        public eModbusDataFormat Format {
            get { return Parameters[3].Value; }
            set {
                // Formats whose underlying value is above Float are ignored in the same way.
                if (value < 0 || value > eModbusDataFormat.Float) return;
                if (Parameters[3].Value == value) return;
                Parameters[3].Value = value;
            }
        }

    }
}

/*
 * Defines a graph node with no inputs and one Value output, whose single parameter selects which
 * internal sensor reading it yields, defaulting to Temp_C.
 */
using NetworkModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace DownloadTool.Blocks.Device
{
    class Block_DeviceInternalSensorRead : NodeViewModel
    {
        int InputsCount = 0;
        int OutputsCount = 1;

        public static string UIName = Properties.Resources.blInternalSensorValue;

        public Block_DeviceInternalSensorRead()
        {
            Name = UIName;
            original_UIName = UIName;

            OutputConnectors.Add(new ConnectorViewModel("Value"));
           
            // This must stay the first parameter added, since InternalSensorValue reads and writes
            // index 0.
            Parameters.Add(new ParameterViewModel("InternalSensorValue", Properties.Resources.pInternalSensorValueDescr1 + ":", Utils.eInternalSensorValue.Temp_C));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pInternalSensorValue")]
        [LDescription("pInternalSensorValueDescr2")]
        public Utils.eInternalSensorValue InternalSensorValue
        {
            get { return (Utils.eInternalSensorValue)Parameters[0].Value; }
            // Writes only when the value changes, so assigning the current value leaves the
            // parameter untouched.
            set { if ((Utils.eInternalSensorValue)Parameters[0].Value != value) Parameters[0].Value = value; }
        }
    }
}

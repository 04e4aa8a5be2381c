/*
 * Defines a node block with no inputs and one output connector named "Value", plus a single
 * parameter for the kind of device information. The parameter starts as seconds since last touch
 * and is shown as a property in the property grid.
 */
using NetworkModel;

namespace DownloadTool.Blocks.Device
{
    class Block_DeviceInfo : NodeViewModel
    {
        public static string UIName = Properties.Resources.blDeviceInfo;
        int InputsCount = 0;
        int OutputsCount = 1;


        public Block_DeviceInfo()
        {
            Name = UIName;
            original_UIName = UIName;

            OutputConnectors.Add(new ConnectorViewModel("Value"));

            // DeviceInfoType reads and writes Parameters[0], so this must stay the first parameter
            // added.
            Parameters.Add(new ParameterViewModel("DeviceInfoType", Properties.Resources.pDeviceInfoType + ":", Utils.eDeviceInfoType.SecSinceLastTouch));
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pDeviceInfoType")]
        [LDescription("pDeviceInfoTypeDescr")]
        public Utils.eDeviceInfoType DeviceInfoType
        {
            get { return (Utils.eDeviceInfoType)Parameters[0].Value; }
            set { if (Parameters[0].Value != value) { Parameters[0].Value = value; } }
        }
    }
}

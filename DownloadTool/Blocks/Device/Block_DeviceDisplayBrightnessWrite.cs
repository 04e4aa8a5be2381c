/*
 * Defines a graph node with one input connector named Value and no outputs, labelled from the
 * blDisplayBrightnessSet resource string.
 */
using NetworkModel;
using System.Windows.Forms;

namespace DownloadTool.Blocks.Device
{
    class Block_DeviceDisplayBrightnessWrite : NodeViewModel
    {
        int InputsCount = 1;
        int OutputsCount = 0;

        public static string UIName = Properties.Resources.blDisplayBrightnessSet;

        public Block_DeviceDisplayBrightnessWrite()
        {
            Name = UIName;
            original_UIName = UIName;

            InputConnectors.Add(new ConnectorViewModel("Value"));
        }
    }
}

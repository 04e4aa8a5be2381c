/*
 * Defines a graph node titled from a resource string that takes one input connector "I" and has no
 * output connectors, so nothing links downstream.
 */
using NetworkModel;
using Utils;
using DownloadTool.Blocks.Tools;

namespace DownloadTool.Blocks.Tools
{
	class Block_ToolsResetDevice : NetworkModel.NodeViewModel
	{
		public static string UIName = Properties.Resources.blResetDevice;
		int InputsCount = 1;
		int OutputsCount = 0;

		public Block_ToolsResetDevice()
		{
			Name = UIName;
			original_UIName = UIName;

			InputConnectors.Add(new ConnectorViewModel("I"));
		}

	}
}

/*
 * Defines a graph node titled from a resource string, with one input connector "I" and one output
 * connector "Q", both created in the constructor.
 */
using NetworkModel;

namespace DownloadTool.Blocks.Tools
{
	class Block_ToolsNoDataDetector : NetworkModel.NodeViewModel
	{
		public static string UIName = Properties.Resources.blNoDataDetector;
		int InputsCount = 1;
		int OutputsCount = 1;

		public Block_ToolsNoDataDetector()
		{
			Name = UIName;
			original_UIName = UIName;

			InputConnectors.Add(new ConnectorViewModel("I"));
			OutputConnectors.Add(new ConnectorViewModel("Q"));
		}

	}
}

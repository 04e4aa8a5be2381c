/*
 * Defines the four-way demultiplexer node, with input AI, selector S and outputs AQ1 to AQ4; only
 * its layout and localized name are set.
 */
using NetworkModel;

namespace DownloadTool.Blocks.Tools
{
	class Block_ToolsDemux4 : NetworkModel.NodeViewModel
	{
		public static string UIName = Properties.Resources.blDemultiplexer4Way;
		int InputsCount = 2;
		int OutputsCount = 4;

		public Block_ToolsDemux4()
		{
			Name = UIName;
			original_UIName = UIName;

			InputConnectors.Add(new ConnectorViewModel("AI"));
			InputConnectors.Add(new ConnectorViewModel("S"));
			// Outputs keep the order they are added in, from AQ1 at index 0 to AQ4 at index 3.
			OutputConnectors.Add(new ConnectorViewModel("AQ1"));
			OutputConnectors.Add(new ConnectorViewModel("AQ2"));
			OutputConnectors.Add(new ConnectorViewModel("AQ3"));
			OutputConnectors.Add(new ConnectorViewModel("AQ4"));
		}

	}
}

/*
 * Defines the four-way multiplexer node, with data inputs AI1 to AI4, selector S and output AQ;
 * only its layout and localized name are set.
 */
using NetworkModel;

namespace DownloadTool.Blocks.Tools
{
	class Block_ToolsMux4 : NetworkModel.NodeViewModel
	{
		public static string UIName = Properties.Resources.blMultiplexer4Way;
		int InputsCount = 5;
		int OutputsCount = 1;

		public Block_ToolsMux4()
		{
			Name = UIName;
			original_UIName = UIName;

			InputConnectors.Add(new ConnectorViewModel("AI1"));
			InputConnectors.Add(new ConnectorViewModel("AI2"));
			InputConnectors.Add(new ConnectorViewModel("AI3"));
			InputConnectors.Add(new ConnectorViewModel("AI4"));
			// S is added last, so it is input index 4, after the four data inputs, which matches
			// an InputsCount of 5.
			InputConnectors.Add(new ConnectorViewModel("S"));
			OutputConnectors.Add(new ConnectorViewModel("AQ"));
		}

	}
}

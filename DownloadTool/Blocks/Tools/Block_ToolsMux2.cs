/*
 * Defines a two-way multiplexer node with data inputs AI1 and AI2, selector S and one output AQ;
 * it sets only its connectors and localized name.
 */
using NetworkModel;

namespace DownloadTool.Blocks.Tools
{
	class Block_ToolsMux2 : NetworkModel.NodeViewModel
	{
		public static string UIName = Properties.Resources.blMultiplexer2Way;
		int InputsCount = 3;
		int OutputsCount = 1;

		public Block_ToolsMux2()
		{
			Name = UIName;
			original_UIName = UIName;

			InputConnectors.Add(new ConnectorViewModel("AI1"));
			InputConnectors.Add(new ConnectorViewModel("AI2"));
			// S is added after the data inputs, so it is input index 2.
			InputConnectors.Add(new ConnectorViewModel("S"));
			OutputConnectors.Add(new ConnectorViewModel("AQ"));
		}

	}
}

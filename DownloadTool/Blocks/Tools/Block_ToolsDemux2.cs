/*
 * Defines a two-way demultiplexer node with input AI, selector S and outputs AQ1 and AQ2; only its
 * connectors and localized name are set.
 */
using NetworkModel;

namespace DownloadTool.Blocks.Tools
{
	class Block_ToolsDemux2 : NetworkModel.NodeViewModel
	{
		public static string UIName = Properties.Resources.blDemultiplexer2Way;
		int InputsCount = 2;
		int OutputsCount = 2;

		public Block_ToolsDemux2()
		{
			Name = UIName;
			original_UIName = UIName;

			// AI is added before S, so S is input index 1.
			InputConnectors.Add(new ConnectorViewModel("AI"));
			InputConnectors.Add(new ConnectorViewModel("S"));
			OutputConnectors.Add(new ConnectorViewModel("AQ1"));
			OutputConnectors.Add(new ConnectorViewModel("AQ2"));
		}

	}
}

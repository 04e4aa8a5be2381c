/*
 * Defines the eight-input version of the bit combiner node, with inputs I1 to I8, one output Q, a
 * localized display name and no parameters.
 */
using NetworkModel;
using Utils;

namespace DownloadTool.Blocks.Tools
{
	class Block_ToolsBitCombiner8 : NetworkModel.NodeViewModel
	{
		public static string UIName = Properties.Resources.blBitCombiner8I;
		int InputsCount = 8;
		int OutputsCount = 1;

		public Block_ToolsBitCombiner8()
		{
			Name = UIName;
			original_UIName = UIName;

			// I1 is at index 0 and I8 at index 7, which matches an InputsCount of 8.
			InputConnectors.Add(new ConnectorViewModel("I1"));
			InputConnectors.Add(new ConnectorViewModel("I2"));
			InputConnectors.Add(new ConnectorViewModel("I3"));
			InputConnectors.Add(new ConnectorViewModel("I4"));
			InputConnectors.Add(new ConnectorViewModel("I5"));
			InputConnectors.Add(new ConnectorViewModel("I6"));
			InputConnectors.Add(new ConnectorViewModel("I7"));
			InputConnectors.Add(new ConnectorViewModel("I8"));
			OutputConnectors.Add(new ConnectorViewModel("Q"));
		}

	}
}

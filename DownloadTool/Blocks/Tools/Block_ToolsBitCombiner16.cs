/*
 * Defines a graph node with sixteen inputs, I1 to I16, and one output, Q. It holds no parameters
 * and no combining logic of its own. The constructor sets only the connector layout and the
 * display name, which comes from a localized resource string.
 */
using NetworkModel;
using Utils;

namespace DownloadTool.Blocks.Tools
{
	class Block_ToolsBitCombiner16 : NetworkModel.NodeViewModel
	{
		/// <summary>
		/// Static and shared by every instance; the constructor copies it into both Name and
		/// original_UIName, so nodes that already exist keep the name they got when they were
		/// built.
		/// </summary>
		public static string UIName = Properties.Resources.blBitCombiner16I;
		int InputsCount = 16;
		int OutputsCount = 1;

		public Block_ToolsBitCombiner16()
		{
			Name = UIName;
			original_UIName = UIName;

			// Connectors keep the order they are added in, so I1 is at index 0 and I16 at index 15
			// of InputConnectors.
			InputConnectors.Add(new ConnectorViewModel("I1"));
			InputConnectors.Add(new ConnectorViewModel("I2"));
			InputConnectors.Add(new ConnectorViewModel("I3"));
			InputConnectors.Add(new ConnectorViewModel("I4"));
			InputConnectors.Add(new ConnectorViewModel("I5"));
			InputConnectors.Add(new ConnectorViewModel("I6"));
			InputConnectors.Add(new ConnectorViewModel("I7"));
			InputConnectors.Add(new ConnectorViewModel("I8"));
			InputConnectors.Add(new ConnectorViewModel("I9"));
			InputConnectors.Add(new ConnectorViewModel("I10"));
			InputConnectors.Add(new ConnectorViewModel("I11"));
			InputConnectors.Add(new ConnectorViewModel("I12"));
			InputConnectors.Add(new ConnectorViewModel("I13"));
			InputConnectors.Add(new ConnectorViewModel("I14"));
			InputConnectors.Add(new ConnectorViewModel("I15"));
			InputConnectors.Add(new ConnectorViewModel("I16"));
			OutputConnectors.Add(new ConnectorViewModel("Q"));
		}

	}
}

/*
 * Defines a block-graph node with two input connectors, AI1 and AI2, and one output, Q, both named
 * from a localized resource string.
 */
using NetworkModel;
using DownloadTool.Properties;

namespace DownloadTool.Blocks.Compare
{
  class Block_CompareGreater : NodeViewModel
  {
    public static string UIName = Resources.blCompareGreater;

    int InputsCount = 2;
    int OutputsCount = 1;

    public Block_CompareGreater()
    {
      Name = UIName;
      original_UIName = UIName;

      InputConnectors.Add(new ConnectorViewModel("AI1"));
      InputConnectors.Add(new ConnectorViewModel("AI2"));
      OutputConnectors.Add(new ConnectorViewModel("Q"));
    }
  }
}

/*
 * Defines an editor node with three inputs, S, Tr and R, added in that order so S is at index 0,
 * and one output Q; its name comes from a localized resource string.
 */
using NetworkModel;

namespace DownloadTool.Blocks.Logic
{
  class Block_LogicFlipFlopRS : NodeViewModel
  {
    public static string UIName = Properties.Resources.blFlipFlopRS;
    int InputsCount = 3;
    int OutputsCount = 1;
    public Block_LogicFlipFlopRS() : base()
    {
      Name = UIName;
      original_UIName = UIName;
      InputConnectors.Add(new ConnectorViewModel("S"));
      InputConnectors.Add(new ConnectorViewModel("Tr"));
      InputConnectors.Add(new ConnectorViewModel("R"));
      OutputConnectors.Add(new ConnectorViewModel("Q"));
    }
  }
}

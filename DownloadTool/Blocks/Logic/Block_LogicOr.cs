/*
 * Defines three editor nodes that differ in their resource string and in their input count: eight,
 * four or two inputs named I1 upward, each with a single output Q. Each constructor first sets
 * Name and original_UIName from the static UIName, which holds a localized resource string, and
 * then adds the connectors. InputsCount and OutputsCount hold the same numbers as the connectors
 * added.
 */
using NetworkModel;

namespace DownloadTool.Blocks.Logic
{
  class Block_LogicOr8 : NodeViewModel
  {
    /// <summary>
    /// The static field is filled from resources the first time the type is used, so every node
    /// built afterwards shares that text until the field is reassigned.
    /// </summary>
    public static string UIName = Properties.Resources.blLogicOR8I;
    int InputsCount = 8;
    int OutputsCount = 1;
    public Block_LogicOr8()
      : base()
    {
      Name = UIName;
      original_UIName = UIName;
      // Connectors are appended in order, so an input's index in InputConnectors is one less than
      // the number in its name, e.g. I3 sits at index 2.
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

  class Block_LogicOr4 : NodeViewModel
  {
    public static string UIName = Properties.Resources.blLogicOR4I;
    int InputsCount = 4;
    int OutputsCount = 1;
    public Block_LogicOr4()
      : base()
    {
      Name = UIName;
      original_UIName = UIName;
      InputConnectors.Add(new ConnectorViewModel("I1"));
      InputConnectors.Add(new ConnectorViewModel("I2"));
      InputConnectors.Add(new ConnectorViewModel("I3"));
      InputConnectors.Add(new ConnectorViewModel("I4"));
      OutputConnectors.Add(new ConnectorViewModel("Q"));
    }
  }

  class Block_LogicOr : NodeViewModel
  {
    public static string UIName = Properties.Resources.blLogicOR;
    int InputsCount = 2;
    int OutputsCount = 1;
    public Block_LogicOr()
      : base()
    {
      Name = UIName;
      original_UIName = UIName;
      InputConnectors.Add(new ConnectorViewModel("I1"));
      InputConnectors.Add(new ConnectorViewModel("I2"));
      OutputConnectors.Add(new ConnectorViewModel("Q"));
    }
  }
}

/*
 * Defines a two-button node with inputs Cu, Cd and UP_&_LOCK, outputs Qu, Qd and POS, and one
 * float parameter exposed through the TimeUpDown property.
 */
using System.ComponentModel;
using NetworkModel;
using DownloadTool.Properties;

namespace DownloadTool.Blocks.Control
{
  class Block_ControlJalousieTwoButtons : NodeViewModel
  {
    public static string UIName = Resources.blJalousieTwoButtons;

    int InputsCount = 3;
    int OutputsCount = 3;

    public Block_ControlJalousieTwoButtons()
    {
      Name = UIName;
      original_UIName = UIName;

      InputConnectors.Add(new ConnectorViewModel("Cu"));
      InputConnectors.Add(new ConnectorViewModel("Cd"));
      InputConnectors.Add(new ConnectorViewModel("UP_&_LOCK"));

      OutputConnectors.Add(new ConnectorViewModel("Qu"));
      OutputConnectors.Add(new ConnectorViewModel("Qd"));
      OutputConnectors.Add(new ConnectorViewModel("POS"));

      // This is the only parameter, so TimeUpDown reads and writes it at index 0. Its default is
      // 60.
      Parameters.Add(new ParameterViewModel("TimeUpDown", Resources.pTimeUpDownDescr + ":", 60f));
    }

    [Category("Element")]
    [ReadOnly(false)]
    [LDisplayName("pTimeUpDown")]
    [LDescription("pTimeUpDownDescr")]
    public float TimeUpDown
    {
      get { return Parameters[0].Value; }
      set {
        // Values below 0 or above 4294967 are ignored. Setting 4294968 keeps the current value,
        // while 4294967 itself is accepted.
        if (value < 0 || value > 4294967) return;
        if(Parameters[0].Value != value)
          Parameters[0].Value = value;
      }
    }
  }
}

/*
 * Defines a one-button node with three inputs, three outputs and four float parameters, each shown
 * as a property-grid property. The constructor adds the parameters in a fixed order. Each property
 * then reads and writes its parameter by position, so the order of the Parameters.Add calls must
 * match indices 0 to 3.
 */
using System.ComponentModel;
using NetworkModel;
using DownloadTool.Properties;

namespace DownloadTool.Blocks.Control
{
  class Block_ControlJalousieOneButton : NodeViewModel
  {
    public static string UIName = Resources.blJalousieOneButton;

    int InputsCount = 3;
    int OutputsCount = 3;

    public Block_ControlJalousieOneButton()
    {
      Name = UIName;
      original_UIName = UIName;

      InputConnectors.Add(new ConnectorViewModel("I"));
      InputConnectors.Add(new ConnectorViewModel("UP_&_LOCK"));
      InputConnectors.Add(new ConnectorViewModel("DN_&_LOCK"));

      OutputConnectors.Add(new ConnectorViewModel("Qu"));
      OutputConnectors.Add(new ConnectorViewModel("Qd"));
      OutputConnectors.Add(new ConnectorViewModel("POS"));

      // This is index 0, which TimeUp reads. Inserting or reordering these calls would change
      // which value each property shows.
      Parameters.Add(new ParameterViewModel("TimeUp", Resources.pTimeUpDescr + ":", 60f));
      Parameters.Add(new ParameterViewModel("TimeDown", Resources.pTimeDownDescr + ":", 60f));
      Parameters.Add(new ParameterViewModel("LongPressTime", "Long press time(s):", 1f));
      Parameters.Add(new ParameterViewModel("MinSwitchoverTime", "Min switchover time(s):", 0.5f));
    }

    [Category("Element")]
    [ReadOnly(false)]
    [LDisplayName("pTimeUp")]
    [LDescription("pTimeUpDescr")]
    public float TimeUp
    {
      get { return Parameters[0].Value; }
      set {
        // Out-of-range values are dropped silently. Setting -1 or 5000000 returns without a
        // change, so TimeUp keeps its previous value, such as the default 60.
        if (value < 0 || value > 4294967) return;
        // Assigns only on a real change, so setting the current value again writes nothing.
        if(Parameters[0].Value != value)
          Parameters[0].Value = value;
      }
    }

    [Category("Element")]
    [ReadOnly(false)]
    [LDisplayName("pTimeDown")]
    [LDescription("pTimeDownDescr")]
    public float TimeDown
    {
      get { return Parameters[1].Value; }
      set
      {
        if (value < 0 || value > 4294967) return;
        if (Parameters[1].Value != value)
          Parameters[1].Value = value;
      }
    }

    [Category("Element")]
    [ReadOnly(false)]
    [LDisplayName("pLongPressTime")]
    [LDescription("pLongPressTimeDescr")]
    public float LongPressTime
    {
      get { return Parameters[2].Value; }
      set {
        // Uses the same range as the other three properties. For example, 0.2 is accepted, while
        // -0.2 leaves the default of 1 in place.
        if (value < 0 || value > 4294967) return;
        if (Parameters[2].Value != value)
          Parameters[2].Value = value;
      }
    }

    [Category("Element")]
    [ReadOnly(false)]
    [LDisplayName("pMinSwitchoverTime")]
    [LDescription("pMinSwitchoverTimeDescr")]
    public float MinSwitchoverTime
    {
      get { return Parameters[3].Value; }
      set {
        // Accepts 0 as well, since only negative values fail the lower bound.
        if (value < 0 || value > 4294967) return;
        if (Parameters[3].Value != value)
          Parameters[3].Value = value;
      }
    }
  }
}

/*
 * Defines a diagram node with one input "Tr", four outputs Q1 to Q4, and two float parameters
 * exposed as properties by index: TimeInterval at 0 and OutPulseDuration at 1. The properties only
 * wrap the parameter list, so their indices depend on the order of the Adds in the constructor.
 */
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using System.ComponentModel;
using NetworkModel;

namespace DownloadTool.Blocks.Buttons
{
    class Block_ButtonsLongPress : NodeViewModel
    {
        public static string UIName = Properties.Resources.blLongPress;

        int InputsCount = 1;
        int OutputsCount = 4;

        public Block_ButtonsLongPress()
        {
            Name = UIName;
            original_UIName = UIName;
            InputConnectors.Add(new ConnectorViewModel("Tr"));
            // Outputs are added in sequence, so Q1 to Q4 occupy output positions 0 to 3.
            OutputConnectors.Add(new ConnectorViewModel("Q1"));
            OutputConnectors.Add(new ConnectorViewModel("Q2"));
            OutputConnectors.Add(new ConnectorViewModel("Q3"));
            OutputConnectors.Add(new ConnectorViewModel("Q4"));
            // Default values are 1.0 for TimeInterval and 2.0 for OutPulseDuration. Both are
            // stored as floats to match the getters' casts.
            Parameters.Add(new ParameterViewModel("TimeInterval", Properties.Resources.pTimeIntervalDescr + ":", 1.0f));
            Parameters.Add(new ParameterViewModel("OutPulseDuration", Properties.Resources.pOutPulseDurationDescr + ":", 2.0f));
        }

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pTimeInterval"), LDescription("pTimeIntervalDescr")]
        public float TimeInterval
        {
            get { return (float)Parameters[0].Value; }
            set { if (Parameters[0].Value != value) Parameters[0].Value = value; }
        }

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pOutPulseDuration"), LDescription("pOutPulseDurationDescr")]
        public float OutPulseDuration
        {
            get { return (float)Parameters[1].Value; }
            set { if (Parameters[1].Value != value) Parameters[1].Value = value; }
        }
    }
}

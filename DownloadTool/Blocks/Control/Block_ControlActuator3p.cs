/*
 * Defines a diagram node with one input connector (AI), three output connectors (Q1, Q2, POS) and
 * three float parameters. Each property maps by index onto the Parameters list filled in the
 * constructor. The setters keep two of the values within 0 to 4294967 and skip any write that
 * would not change the stored value.
 */
using NetworkModel;
using System.ComponentModel;

namespace DownloadTool.Blocks.Control
{
    class Block_ControlActuator3p : NodeViewModel
    {
        private int InputsCount = 1;
        private int OutputsCount = 3;

        public Block_ControlActuator3p()
        {

            // The Name property is inherited from NodeViewModel 
            // and is the string that gets displayed at the top of the Node  
            this.Name = UIName;
            // Name and original_UIName start as the same resource string, so they are equal right
            // after construction.
            this.original_UIName = UIName;

            // Add Connectors to the ViewModel that will 
            // be displayed as partes of the Node
            this.InputConnectors.Add(new ConnectorViewModel("AI"));

            this.OutputConnectors.Add(new ConnectorViewModel("Q1"));
            this.OutputConnectors.Add(new ConnectorViewModel("Q2"));
            this.OutputConnectors.Add(new ConnectorViewModel("POS"));

            // The order of these Add calls fixes the indices the properties use: RunTime is
            // Parameters[0], OutMinTime is [1] and InMax is [2]. Reordering them would make each
            // property read and write another parameter.
            this.Parameters.Add(new ParameterViewModel("RunTime", Properties.Resources.pFullRangeTimeDescr + ":", 120.0f));
            this.Parameters.Add(new ParameterViewModel("OutMinTime", Properties.Resources.pOutMinTimeDescr + ":", 2.0f));
            this.Parameters.Add(new ParameterViewModel("InMax", Properties.Resources.pInMaxDescr + ":", 100.0f));
        }

        /// <summary>
        /// Static initializers run before the first instance constructor, so the constructor always
        /// sees this value already set.
        /// </summary>
        public static string UIName = Properties.Resources.blActuator3Point;

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pFullMR")]
        [LDescription("pFullMRDescr")]
        public float RunTime
        {
            get { return Parameters[0].Value; }
            set
            {
                // A value out of range is dropped without an error, so setting -1 or 5000000 keeps
                // the previous value.
                if (value < 0 || value > 4294967) return;
                if (Parameters[0].Value == value) return; else Parameters[0].Value = value;
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pMinMT")]
        [LDescription("pMinMTDescr")]
        public float OutMinTime
        {
            get { return Parameters[1].Value; }
            set
            {
                if (value < 0 || value > 4294967) return;
                if (Parameters[1].Value == value) return; else Parameters[1].Value = value;
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pMaxMT")]
        [LDescription("pMaxMTDescr")]
        public float InMax
        {
            get { return Parameters[2].Value; }
            set
            {
                // Unlike the other two properties, InMax has no range check, so a negative value
                // is stored as given.
                if (Parameters[2].Value == value) return; else Parameters[2].Value = value;
            }
        }

    }
}

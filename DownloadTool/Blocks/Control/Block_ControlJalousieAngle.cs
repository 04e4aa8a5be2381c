/*
 * Defines a diagram node with seven input connectors (UP, DN, PI, AI, T_UD, T_ANGLE, UP_&_LOCK),
 * four output connectors (POS, ANG, MU, MD) and two float parameters. The constructor names the
 * node from a shared static resource string and fills the connector and parameter lists. The two
 * properties read and write those parameters by index, so the order of the Add calls ties each
 * property to its slot.
 */
using NetworkModel;
using System.ComponentModel;

namespace DownloadTool.Blocks.Control
{
    class Block_ControlJalousieAngle : NodeViewModel
    {
        private int InputsCount = 7;
        private int OutputsCount = 4;

        public Block_ControlJalousieAngle()
        {

            // The Name property is inherited from NodeViewModel 
            // and is the string that gets displayed at the top of the Node  
            this.Name = UIName;
            this.original_UIName = UIName;

            // Add Connectors to the ViewModel that will 
            // be displayed as partes of the Node
            this.InputConnectors.Add(new ConnectorViewModel("UP"));
            this.InputConnectors.Add(new ConnectorViewModel("DN"));
            this.InputConnectors.Add(new ConnectorViewModel("PI"));
            this.InputConnectors.Add(new ConnectorViewModel("AI"));
            this.InputConnectors.Add(new ConnectorViewModel("T_UD"));
            this.InputConnectors.Add(new ConnectorViewModel("T_ANGLE"));
            // Connectors appear on the node in the order they are added here.
            this.InputConnectors.Add(new ConnectorViewModel("UP_&_LOCK"));

            this.OutputConnectors.Add(new ConnectorViewModel("POS"));
            this.OutputConnectors.Add(new ConnectorViewModel("ANG"));
            this.OutputConnectors.Add(new ConnectorViewModel("MU"));
            this.OutputConnectors.Add(new ConnectorViewModel("MD"));

            // DirReverseLockTime becomes Parameters[0] with a default of 0.3, and AngleCorrection
            // becomes Parameters[1] with a default of 0.0. The properties below depend on these
            // positions.
            this.Parameters.Add(new ParameterViewModel("DirReverseLockTime", Properties.Resources.pDirReverseLockTimeDescr + ":", 0.3f));
            this.Parameters.Add(new ParameterViewModel("AngleCorrection", Properties.Resources.pAngleCorrectionDescr + ":", 0.0f));
        }

        public static string UIName = Properties.Resources.blJalousieAngle;

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pDirReverseLockTime")]
        [LDescription("pDirReverseLockTimeDescr")]
        public float DirReverseLockTime
        {
            get { return Parameters[0].Value; }
            set
            {
                // Values outside 0 to 4294967 are ignored without any error, so setting -0.1
                // leaves the old value in place.
                if (value < 0 || value > 4294967) return;
                // Returning early when the value is equal avoids writing to the parameter again.
                if (Parameters[0].Value == value) return; else Parameters[0].Value = value;
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pAngleCorrection")]
        [LDescription("pAngleCorrectionDescr")]
        public float AngleCorrection
        {
            get { return Parameters[1].Value; }
            set
            {
                // No range check is applied here, so AngleCorrection accepts any float, including
                // negative values.
                if (Parameters[1].Value == value) return; else Parameters[1].Value = value;
            }
        }

    }
}

/*
 * Defines a three-step control node. The constructor gives it two input connectors, three output
 * connectors and five numeric parameters with defaults, and the five float properties read and
 * write those parameters by list position. The attributes group the properties under "Element" and
 * label them through localized resource keys. The property indices only match because the
 * constructor adds the parameters in the same order.
 */
using System.ComponentModel;
using System.Windows;
using NetworkModel;
namespace DownloadTool.Blocks.Control
{
    class Block_Control3Step : NodeViewModel
    {
        public static string UIName = Properties.Resources.bl3StepControl;
        int InputsCount = 2;
        int OutputsCount = 3;
        #region Parameter
        [Category("Element"), ReadOnly(false), LDisplayName("pStep1Threshold"), LDescription("pStep1ThresholdDescr")]
        public float Step1Threshold
        {
            // Index 0 is the first parameter added in the constructor, so reordering those Add
            // calls would silently remap every property.
            get { return Parameters[0].Value; }
            set
            {
                // An equal value is ignored, so assigning the current value leaves the parameter
                // untouched.
                if (Parameters[0].Value == value)
                    return;
                Parameters[0].Value = value;
            }
        }
        [Category("Element"), ReadOnly(false), LDisplayName("pStep2Threshold"), LDescription("pStep2ThresholdDescr")]
        public float Step2Threshold
        {
            get { return Parameters[1].Value; }
            set
            {
                if (Parameters[1].Value == value)
                    return;
                Parameters[1].Value = value;
            }
        }
        [Category("Element"), ReadOnly(false), LDisplayName("pStep3Threshold"), LDescription("pStep3ThresholdDescr")]
        public float Step3Threshold
        {
            get { return Parameters[2].Value; }
            set
            {
                if (Parameters[2].Value == value)
                    return;
                Parameters[2].Value = value;
            }
        }
        [Category("Element"), ReadOnly(false), LDisplayName("pStepChangeHysteresis"), LDescription("pStepChangeHysteresisDescr")]
        public float StepChangeHysteresis
        {
            get { return Parameters[3].Value; }
            set
            {
                if (Parameters[3].Value == value)
                    return;
                Parameters[3].Value = value;
            }
        }
        [Category("Element"), ReadOnly(false), LDisplayName("pStepChangeTime"), LDescription("pStepChangeTimeDescr")]
        public float StepChangeTime
        {
            get { return Parameters[4].Value; }
            set {
                // Values below 0 or above 4294967 are dropped without error and the old value
                // stays, e.g. assigning -1 keeps the default 0.5.
                if (value < 0 || value > 4294967L) return;
                if (Parameters[4].Value == value)
                    return;
                Parameters[4].Value = value;
            }
        }
        #endregion
        /// <summary>
        /// The connector and parameter order set here is what the index-based properties rely on.
        /// </summary>
        public Block_Control3Step(): base()
        {
            Name = UIName;
            // The display name and original_UIName both start as the same localized string.
            original_UIName = UIName;

            //input/ouput
            InputConnectors.Add(new ConnectorViewModel("AI"));
            InputConnectors.Add(new ConnectorViewModel("M(0 - 3 / 4)"));
            OutputConnectors.Add(new ConnectorViewModel("Q1"));
            OutputConnectors.Add(new ConnectorViewModel("Q2"));
            OutputConnectors.Add(new ConnectorViewModel("Q3"));

            // Defaults are thresholds 5, 30 and 65, hysteresis 3 and change time 0.5, and each
            // label is the resource description followed by a colon.
            Parameters.Add(new ParameterViewModel("Step1Threshold", Properties.Resources.pStep1ThresholdDescr+":", 5.0f));
            Parameters.Add(new ParameterViewModel("Step2Threshold", Properties.Resources.pStep2ThresholdDescr + ":", 30.0f));
            Parameters.Add(new ParameterViewModel("Step3Threshold", Properties.Resources.pStep3ThresholdDescr + ":", 65.0f));
            Parameters.Add(new ParameterViewModel("StepChangeHysteresis", Properties.Resources.pStepChangeHysteresisDescr + ":", 3.0f));
            Parameters.Add(new ParameterViewModel("StepChangeTime", Properties.Resources.pStepChangeTimeDescr + ":", 0.5f));
        }
    }
}

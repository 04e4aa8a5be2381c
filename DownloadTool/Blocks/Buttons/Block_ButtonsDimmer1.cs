/*
 * Defines a diagram node with one input connector "I" and one output "AQ", holding four float
 * parameters that its public properties read and write by position. The constructor must add the
 * parameters in the order the properties index them: ShortLongTime at 0, FullRangeTime at 1,
 * MinOutputValue at 2 and MaxOutputValue at 3. The attributes on each property group it under
 * "Element" and give resource keys for its display name and description in a property grid.
 */
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using System.ComponentModel;
using NetworkModel;

namespace DownloadTool.Blocks.Buttons
{
    class Block_ButtonsDimmer1 : NodeViewModel
    {
        /// <summary>
        /// Static, so all instances share one display name, read from resources when the class is
        /// first used.
        /// </summary>
        public static string UIName = Properties.Resources.blDimmerOneButton;

        int InputsCount = 1;
        int OutputsCount = 1;

        public Block_ButtonsDimmer1()
        {
            Name = UIName;
            original_UIName = UIName;
            InputConnectors.Add(new ConnectorViewModel("I"));
            OutputConnectors.Add(new ConnectorViewModel("AQ"));
            // Defaults are float literals, so the (float) casts in the getters unbox a stored
            // float. Reordering these Adds would shift which value each property reads.
            Parameters.Add(new ParameterViewModel("ShortLongTime", Properties.Resources.pShortLongTimeDescr + ":", 0.3f));
            Parameters.Add(new ParameterViewModel("FullRangeTime", Properties.Resources.pFullRangeTimeDescr + ":", 3.0f));
            Parameters.Add(new ParameterViewModel("MinOutputValue", Properties.Resources.pMinOutputValueDescr + ":", 0.0f));
            Parameters.Add(new ParameterViewModel("MaxOutputValue", Properties.Resources.pMaxOutputValueDescr + ":", 10.0f));
        }

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pShortLongTime"), LDescription("pShortLongTimeDescr")]
        public float ShortLongTime
        {
            // Index 0 matches the first Add in the constructor. If Value held a non-float, such as
            // a boxed double, this cast would throw.
            get { return (float)Parameters[0].Value; }
            set { if (Parameters[0].Value != value) Parameters[0].Value = value; }
        }

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pFullRangeTime"), LDescription("pFullRangeTimeDescr")]
        public float FullRangeTime
        {
            get { return (float)Parameters[1].Value; }
            set { if (Parameters[1].Value != value) Parameters[1].Value = value; }
        }

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pMinOutputValue"), LDescription("pMinOutputValueDescr")]
        public float MinOutputValue
        {
            get { return (float)Parameters[2].Value; }
            set { if (Parameters[2].Value != value) Parameters[2].Value = value; }
        }

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pMaxOutputValue"), LDescription("pMaxOutputValueDescr")]
        public float MaxOutputValue
        {
            get { return (float)Parameters[3].Value; }
            set { if (Parameters[3].Value != value) Parameters[3].Value = value; }
        }
    }
}

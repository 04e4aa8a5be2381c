/*
 * Declares three time blocks for the node editor: a delay-off and a delay-on block, each with one
 * Tr input, one Q output and a Delay parameter defaulting to 1, and an alarm block with no inputs,
 * one Q output and Time and Days parameters. Each constructor sets the name from localized
 * resources, then adds connectors and parameters. The property-grid properties read and write
 * those parameters by index, so their order in the constructor decides which property maps to
 * which. Setters skip unchanged values, and the delay setters also skip out-of-range ones.
 */
using NetworkModel;
using System;
using System.ComponentModel;
using Utils;
using DownloadTool.Properties;

namespace DownloadTool.Blocks.Time
{
    class Block_TimeDelayOff : NodeViewModel
    {
        public static string UIName = Resources.blDelayOff;

        /// <summary>
        /// Match the single Tr input and Q output the constructor adds.
        /// </summary>
        int InputsCount = 1;
        int OutputsCount = 1;

        public Block_TimeDelayOff()
        {
            Name = UIName;
            original_UIName = UIName;

            //inputs
            InputConnectors.Add(new ConnectorViewModel("Tr"));

            //outputs
            OutputConnectors.Add(new ConnectorViewModel("Q"));

            //parameters
            Parameters.Add(new ParameterViewModel("Delay", Resources.pDelay + ":", 1f));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pDelay")]
        [LDescription("pDelayDescr")]
        public float Delay
        {
            get
            {
                return Parameters[0].Value;
            }
            set
            {
                // Values outside 0 to 4294967 are dropped without error, so setting -1 or 5000000
                // leaves the previous delay in place; both bounds themselves are accepted.
                if (value < 0f || value > 4294967f)
                    return;

                // Only a differing value reaches the parameter, so setting the same delay again
                // writes nothing.
                if ((Parameters[0].Value == value) == true) //if the new value is unchanged
                    return;
                Parameters[0].Value = value;
            }
        }
    }

    class Block_TimeAlarm : NodeViewModel
    {
        public static string UIName = Resources.blAlarm;

        /// <summary>
        /// No inputs: the constructor adds only the Q output.
        /// </summary>
        int InputsCount = 0;
        int OutputsCount = 1;

        public Block_TimeAlarm()
        {
            Name = UIName;
            original_UIName = UIName;

            //outputs
            OutputConnectors.Add(new ConnectorViewModel("Q"));

            //parameters
            Parameters.Add(new ParameterViewModel("Time", Resources.pTime + ":", new TimeSpan(0, 0, 0)));
            // Starts with no days selected; Days is edited with FlagEnumUIEditor, so several days
            // can be combined in one value.
            Parameters.Add(new ParameterViewModel("Days", Resources.pDays + ":", WeekDaysEnum.None));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pTime")]
        [LDescription("pTimeDescr")]
        public TimeSpan Time
        {
            get
            {
                return Parameters[0].Value;
            }
            set
            {
                // Any TimeSpan is stored as given, with no range check, unlike the delay setters.
                if ((Parameters[0].Value == value) == true) //if the new value is unchanged
                    return;
                Parameters[0].Value = value;
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pDays")]
        [LDescription("pDaysDescr")]
        [Editor(typeof(FlagEnumUIEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public WeekDaysEnum Days
        {
            get
            {
                // Index 1 because Days was added second in the constructor, after Time.
                return Parameters[1].Value;
            }
            set
            {
                if ((Parameters[1].Value == value) == true) //if the new value is unchanged
                    return;
                Parameters[1].Value = value;
            }
        }
    }

    class Block_TimeDelayOn : NodeViewModel
    {
        public static string UIName = Resources.blDelayOn;

        int InputsCount = 1;
        int OutputsCount = 1;

        public Block_TimeDelayOn()
        {
            Name = UIName;
            original_UIName = UIName;

            //inputs
            InputConnectors.Add(new ConnectorViewModel("Tr"));

            //outputs
            OutputConnectors.Add(new ConnectorViewModel("Q"));

            //parameters
            Parameters.Add(new ParameterViewModel("Delay", Resources.pDelay + ":", 1f));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pDelay")]
        [LDescription("pDelayDescr")]
        public float Delay
        {
            get
            {
                return Parameters[0].Value;
            }
            set
            {
                // Same bounds as the delay-off block: 0 to 4294967 inclusive, and anything else is
                // ignored.
                if (value < 0f || value > 4294967f)
                    return;

                if ((Parameters[0].Value == value) == true) //if the new value is unchanged
                    return;
                Parameters[0].Value = value;
            }
        }
    }
}

/*
 * Declares three schedule blocks for the node editor that differ in how many periods they expose:
 * one, two or four. Each constructor sets the displayed name from localized resources and then
 * adds connectors in a fixed order. None of them adds parameters, so weekdays, start times, values
 * and the stop time are all given through input connectors. The two- and four-period blocks share
 * one STOP HH and STOP MM pair after the last period and add an ACTIVE PERIOD output. The
 * one-period block instead has its own P1 STOP pair and three outputs.
 */
using NetworkModel;
using DownloadTool.Properties;

namespace DownloadTool.Blocks.Time
{
    class Block_TimeScheduleFourPeriods : NodeViewModel
    {
        public static string UIName = Resources.blScheduleFourPeriods;

        /// <summary>
        /// Sixteen inputs: WEEKDAYS, three per period for four periods, the shared STOP hour and
        /// minute, and VALUE INACTIVE; four outputs.
        /// </summary>
        int InputsCount = 16;
        int OutputsCount = 4;

        public Block_TimeScheduleFourPeriods()
        {
            Name = UIName;
            original_UIName = UIName;

            //inputs
            InputConnectors.Add(new ConnectorViewModel("WEEKDAYS"));
            // Each period takes a start hour, a start minute and a value, always in that order.
            InputConnectors.Add(new ConnectorViewModel("P1 START HH"));
            InputConnectors.Add(new ConnectorViewModel("P1 START MM"));
            InputConnectors.Add(new ConnectorViewModel("P1 VALUE"));
            InputConnectors.Add(new ConnectorViewModel("P2 START HH"));
            InputConnectors.Add(new ConnectorViewModel("P2 START MM"));
            InputConnectors.Add(new ConnectorViewModel("P2 VALUE"));
            InputConnectors.Add(new ConnectorViewModel("P3 START HH"));
            InputConnectors.Add(new ConnectorViewModel("P3 START MM"));
            InputConnectors.Add(new ConnectorViewModel("P3 VALUE"));
            InputConnectors.Add(new ConnectorViewModel("P4 START HH"));
            InputConnectors.Add(new ConnectorViewModel("P4 START MM"));
            InputConnectors.Add(new ConnectorViewModel("P4 VALUE"));
            // One stop time follows the last period instead of one per period, unlike the
            // one-period block.
            InputConnectors.Add(new ConnectorViewModel("STOP HH"));
            InputConnectors.Add(new ConnectorViewModel("STOP MM"));
            InputConnectors.Add(new ConnectorViewModel("VALUE INACTIVE"));

            //outputs
            OutputConnectors.Add(new ConnectorViewModel("Q"));
            OutputConnectors.Add(new ConnectorViewModel("VALUE"));
            OutputConnectors.Add(new ConnectorViewModel("PULSE"));
            // ACTIVE PERIOD is the output the two- and four-period blocks have beyond the
            // one-period block.
            OutputConnectors.Add(new ConnectorViewModel("ACTIVE PERIOD"));
        }
    }

    class Block_TimeScheduleTwoPeriods : NodeViewModel
    {
        public static string UIName = Resources.blScheduleTwoPeriods;

        /// <summary>
        /// Ten inputs: WEEKDAYS, two periods of three, the STOP pair and VALUE INACTIVE; four
        /// outputs.
        /// </summary>
        int InputsCount = 10;
        int OutputsCount = 4;

        public Block_TimeScheduleTwoPeriods()
        {
            Name = UIName;
            original_UIName = UIName;

            //inputs
            InputConnectors.Add(new ConnectorViewModel("WEEKDAYS"));
            InputConnectors.Add(new ConnectorViewModel("P1 START HH"));
            InputConnectors.Add(new ConnectorViewModel("P1 START MM"));
            InputConnectors.Add(new ConnectorViewModel("P1 VALUE"));
            InputConnectors.Add(new ConnectorViewModel("P2 START HH"));
            InputConnectors.Add(new ConnectorViewModel("P2 START MM"));
            InputConnectors.Add(new ConnectorViewModel("P2 VALUE"));
            // The shared stop pair sits where the four-period block places P3, so connector
            // positions after P2 differ between the two blocks.
            InputConnectors.Add(new ConnectorViewModel("STOP HH"));
            InputConnectors.Add(new ConnectorViewModel("STOP MM"));
            InputConnectors.Add(new ConnectorViewModel("VALUE INACTIVE"));

            //outputs
            OutputConnectors.Add(new ConnectorViewModel("Q"));
            OutputConnectors.Add(new ConnectorViewModel("VALUE"));
            OutputConnectors.Add(new ConnectorViewModel("PULSE"));
            OutputConnectors.Add(new ConnectorViewModel("ACTIVE PERIOD"));
        }
    }

    class Block_TimeScheduleOnePeriod : NodeViewModel
    {
        public static string UIName = Resources.blScheduleOnePeriod;

        /// <summary>
        /// Seven inputs and three outputs; the period's own stop pair takes the place of the shared
        /// STOP pair in the larger blocks.
        /// </summary>
        int InputsCount = 7;
        int OutputsCount = 3;

        public Block_TimeScheduleOnePeriod()
        {
            Name = UIName;
            original_UIName = UIName;

            //inputs
            InputConnectors.Add(new ConnectorViewModel("WEEKDAYS"));
            InputConnectors.Add(new ConnectorViewModel("P1 START HH"));
            InputConnectors.Add(new ConnectorViewModel("P1 START MM"));
            InputConnectors.Add(new ConnectorViewModel("P1 VALUE"));
            // P1 STOP HH and MM follow P1 VALUE, in the positions the two-period block gives to P2
            // START.
            InputConnectors.Add(new ConnectorViewModel("P1 STOP HH"));
            InputConnectors.Add(new ConnectorViewModel("P1 STOP MM"));
            InputConnectors.Add(new ConnectorViewModel("VALUE INACTIVE"));

            //outputs
            OutputConnectors.Add(new ConnectorViewModel("Q"));
            // No ACTIVE PERIOD output here, since there is only one period.
            OutputConnectors.Add(new ConnectorViewModel("VALUE"));
            OutputConnectors.Add(new ConnectorViewModel("PULSE"));
        }
    }
}

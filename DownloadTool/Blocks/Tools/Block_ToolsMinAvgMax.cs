/*
 * Defines a diagram node that has four inputs, AI1 to AI4, and three outputs, Min, Avg and Max.
 * Its display name comes from a resource string, which is also copied into original_UIName.
 */
using System.Windows;
using NetworkModel;

namespace DownloadTool.Blocks.Tools
{
    class Block_ToolsMinAvgMax : NodeViewModel
    {
        public Block_ToolsMinAvgMax()
            : base()
        {
            Name = UIName;
            original_UIName = UIName;
            InputConnectors.Add(new ConnectorViewModel("AI1"));
            InputConnectors.Add(new ConnectorViewModel("AI2"));
            InputConnectors.Add(new ConnectorViewModel("AI3"));
            InputConnectors.Add(new ConnectorViewModel("AI4"));
            OutputConnectors.Add(new ConnectorViewModel("Min"));
            OutputConnectors.Add(new ConnectorViewModel("Avg"));
            OutputConnectors.Add(new ConnectorViewModel("Max"));
        }

        public static string UIName = Properties.Resources.blMinAvgMax;
        /// <summary>
        /// These counts match the four input connectors and three output connectors that the
        /// constructor adds.
        /// </summary>
        private int InputsCount = 4;
        private int OutputsCount = 3;
    }


}

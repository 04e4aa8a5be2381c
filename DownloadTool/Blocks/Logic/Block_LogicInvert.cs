/*
 * Defines a logic node with one input I, one output Q and no parameters, labelled from the
 * blLogicInvert resource string.
 */
using NetworkModel;
using System.Windows.Forms;

namespace DownloadTool.Blocks.Logic
{
    class Block_LogicInvert : NodeViewModel
    {
        int InputsCount = 1;
        int OutputsCount = 1;

        public static string UIName = Properties.Resources.blLogicInvert;

        public Block_LogicInvert()
        {
            Name = UIName;
            original_UIName = UIName;

            InputConnectors.Add(new ConnectorViewModel("I"));

            OutputConnectors.Add(new ConnectorViewModel("Q"));
        }
    }
}

/*
 * Defines a block with one input connector named "I" and a single text parameter whose default is
 * a resource string followed by " 1". The NameID property reads and writes that parameter by its
 * position in Parameters.
 */
using NetworkModel;

namespace DownloadTool.Blocks.Values
{
    class Block_ValuesGlobalValueInput : NodeViewModel
    {
        private int InputsCount = 1;
        private int OutputsCount = 0;
        public static string UIName = Properties.Resources.blGlobalValueInput;

        public Block_ValuesGlobalValueInput()
        {
            Name = UIName;
            original_UIName = UIName;
            InputConnectors.Add(new ConnectorViewModel("I"));
            // This is the only parameter, at index 0, which NameID reads and writes; inserting
            // another parameter before it would shift that index.
            Parameters.Add(new ParameterViewModel("NameID", Properties.Resources.pNameID + ":", Properties.Resources.mValue+" 1"));
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pNameID")]
        [LDescription("pNameIDDescr")]
        public string NameID
        {
            get { return Parameters[0].Value; }
            // Values of 127 or more characters, or equal to the current one, are ignored without
            // any error, so the stored name stays as it was.
            set { if (value.Length < 127 && !(Parameters[0].Value == value)) Parameters[0].Value = value; }
        }
    }
}

/*
 * Defines a block with no inputs and one output connector "Value", configured by a user-variable
 * parameter and a data-format parameter defaulting to SIGNED_16. UserVar and Format map to
 * parameters 0 and 1 by position, and their setters reject values that are out of range or
 * unchanged.
 */
using NetworkModel;
using System.Windows.Media;

namespace DownloadTool.Blocks.Values
{
    class Block_ValuesUserVarRead : NodeViewModel
    {
        private int InputsCount = 0;
        private int OutputsCount = 1;
        public static string UIName = Properties.Resources.blUserVariableRead;

        public Block_ValuesUserVarRead()
        {
            Name = UIName;
            original_UIName = UIName;
            OutputConnectors.Add(new ConnectorViewModel("Value"));
            Parameters.Add(new ParameterViewModel("UserVar", Properties.Resources.pUserVar + ":", Utils.eUserVarId.UserVar_1_HR0));
            // Added second so it sits at index 1, the position Format reads; swapping these calls
            // would cross the two properties.
            Parameters.Add(new ParameterViewModel("Format", Properties.Resources.pFormat + ":", eUserVarDataFormat.SIGNED_16));
        }

        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pUserVar")]
        [LDescription("pUserVar")]
        [System.ComponentModel.Editor(typeof(UserVarIDEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.TypeConverter(typeof(UserVarIDConverter))]
        public Utils.eUserVarId UserVar
        {
            get { return Parameters[0].Value; }
            // Same 0 to 99 range as in the bit-set block; anything outside it is dropped silently.
            set { if ((int)value >= 0 && (int)value <= 99 && !(Parameters[0].Value == value)) Parameters[0].Value = value; }
        }


        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pFormat")]
        [LDescription("pFormatDescr")]
        public eUserVarDataFormat Format
        {
            get { return Parameters[1].Value; }
            // Accepts integer values 0 through 5; for example, assigning a format cast from 6
            // keeps the previous setting.
            set { if ((int)value >= 0 && (int)value <= 5 && !(Parameters[1].Value == value)) Parameters[1].Value = value; }
        }

    }
}

/*
 * Defines a block with one input connector "Tr" and two parameters: a user variable defaulting to
 * UserVar_1_HR0 and a bit number defaulting to 0. UserVar and BitNumber reach these parameters by
 * index, and each setter drops out-of-range or unchanged values.
 */
using NetworkModel;
using System.Windows.Media;
using System;

namespace DownloadTool.Blocks.Values
{
    class Block_ValuesUserVarBitSet : NodeViewModel
    {
        private int InputsCount = 1;
        private int OutputsCount = 0;
        public static string UIName = Properties.Resources.blUserVariableBitSet;

        public Block_ValuesUserVarBitSet()
        {
            Name = UIName;
            original_UIName = UIName;
            InputConnectors.Add(new ConnectorViewModel("Tr"));
            // Kept at index 0 for UserVar, with BitNumber's entry following at index 1, so the
            // order of these two Add calls matters.
            Parameters.Add(new ParameterViewModel("UserVar", Properties.Resources.pUserVar + ":", Utils.eUserVarId.UserVar_1_HR0));
            // The cast makes the default a UInt16 rather than an int literal, matching the
            // BitNumber property type.
            Parameters.Add(new ParameterViewModel("BitNumber", Properties.Resources.pBitNumberDescr + ":", (UInt16)0));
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
            // Only enum values whose integer is 0 through 99 are stored; for example, a value cast
            // from 100 leaves the parameter unchanged.
            set { if ((int)value >= 0 && (int)value <= 99 && !(Parameters[0].Value == value)) Parameters[0].Value = value; }
        }


        [System.ComponentModel.Category("Element")]
        [System.ComponentModel.ReadOnly(false)]
        [LDisplayName("pBitNumber")]
        [LDescription("pBitNumberDescr")]
        public UInt16 BitNumber
        {
            get { return Parameters[1].Value; }
            // Accepts 0 to 15, so 15 is stored while 16 is ignored; the unsigned type already
            // rules out negatives.
            set { if (value <= 15 && !(Parameters[1].Value == value)) Parameters[1].Value = value; }
        }

    }
}

/*
 * Defines a sink node with one value input and two parameters, the target user variable and its
 * data format. Both parameters are shown as editable Element properties. UserVar uses a custom
 * editor and type converter. Each setter drops values outside its integer range and ignores values
 * that have not changed.
 */
using NetworkModel;
using Utils;
using System.ComponentModel;
using DownloadTool.Blocks.Values;
using System.Drawing.Design;

namespace DownloadTool.Blocks.Values
{
	class Block_ValuesUserVarWrite : NetworkModel.NodeViewModel
	{
		public static string UIName = Properties.Resources.blUserVariableWrite;
		int InputsCount = 1;
		int OutputsCount = 0;

		public Block_ValuesUserVarWrite()
		{
			Name = UIName;
			original_UIName = UIName;

			// The input connector's name comes from a localized resource, while the other blocks
			// use fixed names.
			InputConnectors.Add(new ConnectorViewModel(Properties.Resources.mValue));
			// UserVar is Parameters[0] and Format is Parameters[1]; the property getters and
			// setters depend on that order.
			Parameters.Add(new ParameterViewModel("UserVar", Properties.Resources.pUserVar + ":", eUserVarId.UserVar_1_HR0));
			Parameters.Add(new ParameterViewModel("Format", Properties.Resources.pFormat + ":", eUserVarDataFormat.SIGNED_16));
		}

		[Category("Element")]
		[ReadOnly(false)]
		[LDisplayName("pUserVar")]
		[LDescription("pUserVar")]
		[Editor(typeof(UserVarIDEditor), typeof(UITypeEditor))]
		[TypeConverter(typeof(UserVarIDConverter))]
		public eUserVarId UserVar
		{
			get { return Parameters[0].Value; }
			set
			{
				// A value whose integer falls outside 0 to 99 is ignored and the old value stays;
				// for example, (eUserVarId)100 leaves the parameter unchanged.
				if ((int)value < 0 || (int)value > 99) return;

				if (Parameters[0].Value == value) return;

				Parameters[0].Value = value;
			}
		}

		[Category("Element")]
		[ReadOnly(false)]
		[LDisplayName("pFormat")]
		[LDescription("pFormatDescr")]
		public eUserVarDataFormat Format
		{
			get { return Parameters[1].Value; }
			set
			{
				// Only integers 0 to 5 are accepted; a Format cast from 6 is dropped without any
				// error.
				if ((int)value < 0 || (int)value > 5) return;

				if (Parameters[1].Value == value) return;

				Parameters[1].Value = value;
			}
		}

	}
}

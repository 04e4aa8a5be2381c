/*
 * Defines a limiter node with one input AI, one output AQ and two float parameters, Min and Max.
 * Both parameters are shown as editable properties in the Element category. Each property reads
 * and writes its parameter at a fixed position in Parameters.
 */
using NetworkModel;
using Utils;
using System.ComponentModel;
using DownloadTool.Blocks.Tools;

namespace DownloadTool.Blocks.Tools
{
	class Block_ToolsLimiter : NetworkModel.NodeViewModel
	{
		public static string UIName = Properties.Resources.blLimiter;
		int InputsCount = 1;
		int OutputsCount = 1;

		public Block_ToolsLimiter()
		{
			Name = UIName;
			original_UIName = UIName;

			InputConnectors.Add(new ConnectorViewModel("AI"));
			OutputConnectors.Add(new ConnectorViewModel("AQ"));
			// Min must stay at index 0 and Max at index 1, because the properties below read
			// Parameters[0] and Parameters[1]; the defaults are 0 and 100.
			Parameters.Add(new ParameterViewModel("Min", Properties.Resources.pMin2 + ":", 0.0f));
			Parameters.Add(new ParameterViewModel("Max", Properties.Resources.pMax2 + ":", 100.0f));
		}

		[Category("Element")]
		[ReadOnly(false)]
		[LDisplayName("pMin2")]
		[LDescription("pMin2Descr")]
		public float Min
		{
			get { return Parameters[0].Value; }
			set
			{
				// An equal value returns early, so the parameter is written only when the value
				// really changes.
				if (Parameters[0].Value == value) return;

				Parameters[0].Value = value;
			}
		}

		[Category("Element")]
		[ReadOnly(false)]
		[LDisplayName("pMax2")]
		[LDescription("pMax2Descr")]
		public float Max
		{
			get { return Parameters[1].Value; }
			set
			{
				// Same early return as Min; any other float, including one below Min, is stored as
				// it is.
				if (Parameters[1].Value == value) return;

				Parameters[1].Value = value;
			}
		}

	}
}

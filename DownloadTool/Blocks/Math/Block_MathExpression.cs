/*
 * Defines an editor node with four inputs, In1 to In4, one output Out1, and one text parameter
 * holding an expression, default "I1+I2". The Expression property reads and writes that parameter
 * as Parameters[0], so the expression has to stay the first parameter the constructor adds.
 */
using System;
using System.ComponentModel;
using System.Windows;
using NetworkModel;

namespace DownloadTool.Blocks.Math
{
  class Block_MathExpression : NodeViewModel
  {
    public static string UIName = Properties.Resources.blMathExpression;
    int InputsCount = 4;
    int OutputsCount = 1;
    public Block_MathExpression() : base()
    {
      Name = UIName;
      original_UIName = UIName;
      InputConnectors.Add(new ConnectorViewModel("In1"));
      InputConnectors.Add(new ConnectorViewModel("In2"));
      InputConnectors.Add(new ConnectorViewModel("In3"));
      InputConnectors.Add(new ConnectorViewModel("In4"));
      OutputConnectors.Add(new ConnectorViewModel("Out1"));

      Parameters.Add(new ParameterViewModel("Expression", Properties.Resources.pExpressionDescr + ":", "I1+I2"));
    }
        
    #region Properties
    [Category("Element"), ReadOnly(false), LDisplayName("pExpression"), LDescription("pExpressionDescr")]
    public string Expression
    {
      get { return Parameters[0].Value; }
      set
      {
        // A value longer than 127 characters is dropped without an error, so the previous
        // expression stays in place.
        if (value.Length > 127) return ;
        // Equal values return early, so the parameter is not reassigned.
        if (Parameters[0].Value == value) return ;
        Parameters[0].Value = value;
      }
    }  
    #endregion
  }
}

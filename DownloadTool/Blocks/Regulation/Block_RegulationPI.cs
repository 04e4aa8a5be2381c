/*
 * Defines a PI-regulator node for the network model: it has two inputs, one output and five float
 * parameters. The typed properties read and write those parameters by their position in the
 * Parameters list. The property attributes present them in the "Element" category with localized
 * names and descriptions.
 */
using System.ComponentModel;
using System.Management;
using NetworkModel;
using DownloadTool.Properties;
using System.Windows;

namespace DownloadTool.Blocks.Regulation
{
    /// <summary>
    /// PI-регулятор
    /// </summary>
    class Block_RegulationPI : NodeViewModel
    {
        /// <summary>
        /// Shared display name taken from resources; the constructor copies it into both Name and
        /// original_UIName.
        /// </summary>
        public static string UIName = Resources.blPIRegulator;

        /// <summary>
        /// Constructor sets node name, inputs, outputs and parameters.
        /// </summary>
        private int InputsCount = 2;  //кол-во входов
        private int OutputsCount = 1; //кол-во выходов

        public Block_RegulationPI()
            : base()
        {
            this.Name = UIName;
            original_UIName = UIName;
            //Входы
            InputConnectors.Add(new ConnectorViewModel("AI"));
            // The second input's label is localized, while "AI" and "AQ" are fixed strings.
            InputConnectors.Add(new ConnectorViewModel(Resources.mT_target));
            //Выходы
            OutputConnectors.Add(new ConnectorViewModel("AQ"));
            //Параметры
            Parameters.Add(new ParameterViewModel("Kp", Resources.pKp+":", (float)0.333));
            // The order of these Add calls fixes the indexes used by the properties below: Kp=0,
            // Ti=1, Tr=2, Min=3, Max=4. Reordering them would make each property read a different
            // parameter.
            Parameters.Add(new ParameterViewModel("Ti", Resources.pTi+":", (float)1.0));
            Parameters.Add(new ParameterViewModel("Tr", Resources.pTr+":", (float)1.0));
            Parameters.Add(new ParameterViewModel("Min", Resources.pMin+":", (float)0.0));
            Parameters.Add(new ParameterViewModel("Max", Resources.pMax+":", (float)1.0));
        }

        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pKp")]
        [LDescription("pKpDescr")]
        public float Kp 
        {
            // Reads straight from the list, so it requires the constructor to have added the
            // parameters first.
            get{ return Parameters[0].Value; }
            // Assigns only when the new value differs, so setting 0.333 again leaves Parameters[0]
            // untouched.
            set{ if (Parameters[0].Value != value) Parameters[0].Value = value; } 
        }
        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pTi")]
        [LDescription("pTiDescr")]
        public float Ti
        {
            get { return Parameters[1].Value; }
            set { if (Parameters[1].Value != value) Parameters[1].Value = value; }
        }
        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pTr")]
        [LDescription("pTrDescr")]
        public float Tr 
        {
            get { return Parameters[2].Value; }
            set { if (Parameters[2].Value != value) Parameters[2].Value = value; }
        }
        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pMin")]
        [LDescription("pMinDescr")]
        public float Min 
        {
            get { return Parameters[3].Value; }
            set { if (Parameters[3].Value != value) Parameters[3].Value = value; }
        }
        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pMax")]
        [LDescription("pMaxDescr")]
        public float Max 
        {
            // Defaults to 1.0, paired with Min's default of 0.0.
            get { return Parameters[4].Value; }
            set { if (Parameters[4].Value != value) Parameters[4].Value = value; }
        }
    }
}

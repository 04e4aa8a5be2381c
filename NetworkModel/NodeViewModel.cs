/*
 * Keeps the view model of one block in the editor: its name, position, input and output connectors
 * and parameters. It turns the block into either a flat array of 16-bit registers for the device
 * or a set of text lines for the project file. The connector collections are created on first
 * access and wired to handlers. Those handlers set each added connector's parent node and
 * direction, and clear both on removal. Parameters are linked back to the node, and their change
 * events are routed to a caller's handler only through the Set… methods, which act on the
 * parameters present when they are called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using OrderedPropertyGrid;
using Utils;
using System.Text.RegularExpressions;
using System.Windows;

namespace NetworkModel
{
    [TypeConverter(typeof(PropertySorter))]
    public class NodeViewModel : AbstractModelBase
    {
        /// <summary>
        /// Default caption compared against Name in SerializeBlock; while the two are equal, the
        /// name is sent as the single marker word 65535 instead of text registers.
        /// </summary>
        public string original_UIName;
        int id = 0;
        string name = string.Empty;
        double x = 0;
        double x_old = 0;
        double y = 0;
        double y_old = 0;
        int zIndex = 0;
        Size size = Size.Empty;
        ImpObservableCollection<ConnectorViewModel> inputConnectors = null;
        ImpObservableCollection<ConnectorViewModel> outputConnectors = null;
        ImpObservableCollection<ParameterViewModel> parameters = null;
        bool isSelected = false;


        #region Constructor

        public NodeViewModel()
        {
        }

        public NodeViewModel(string name)
        {
            this.name = name;
        }

        #endregion

        #region Properties

        public int ID
        { get { return id; } set { if (id != value) { id = value; } } }

        [Category("Element"),
        ReadOnly(false),
        OrderedPropertyGrid.PropertyOrder(0),
        Description("Name")]
        public string Name
        {
            get { return name; }
            set
            {
                // A name longer than 127 characters is dropped without notice and the old name
                // stays; a null value throws here because Length is read before any comparison.
                if (value.Length > MAX_STR_LEN_SIZE)
                    return;
                if (name != value)
                {
                    name = value;
                    // PropertyChanged is raised first and NameChanged after it, so title handlers
                    // see the new name already stored.
                    OnPropertyChanged("Name");
                    OnNameChanged();
                }
            }
        }
        public const int MAX_STR_LEN_SIZE = 127;

        public event EventHandler<EventArgs> NameChanged;
        private void OnNameChanged()
        {
            if (NameChanged != null)
            {
                NameChanged(this, EventArgs.Empty);
            }
        }

        public double X
        { get { return x; } set { if (x != value) { x = value; OnPropertyChanged("X"); } } }

        public double Y
        { get { return y; } set { if (y != value) { y = value; OnPropertyChanged("Y"); } } }

        public int ZIndex
        { get { return zIndex; } set { if (zIndex != value) { zIndex = value; OnPropertyChanged("ZIndex"); } } }

        /// <summary>
        /// Only SizeChanged is raised, never PropertyChanged, so bindings on Size are not refreshed
        /// by this setter.
        /// </summary>
        public Size Size
        {
            get { return size; }
            set
            {
                if (size != value)
                {
                    size = value;
                    if (SizeChanged != null)
                        SizeChanged(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler<EventArgs> SizeChanged;

        public ImpObservableCollection<ParameterViewModel> Parameters
        {
            get
            {
                if (parameters == null)
                {
                    parameters = new ImpObservableCollection<ParameterViewModel>();
                }
                return parameters;
            }
        }

        /// <summary>
        /// The backing field is private and only this getter creates it, so every input collection
        /// carries the add and remove handlers below.
        /// </summary>
        public ImpObservableCollection<ConnectorViewModel> InputConnectors
        {
            get
            {
                if (inputConnectors == null)
                {
                    inputConnectors = new ImpObservableCollection<ConnectorViewModel>();
                    inputConnectors.ItemsAdded += inputConnectors_ItemsAdded;
                    inputConnectors.ItemsRemoved += inputConnectors_ItemsRemoved;
                }
                return inputConnectors;
            }
        }

        public ImpObservableCollection<ConnectorViewModel> OutputConnectors
        {
            get
            {
                if (outputConnectors == null)
                {
                    outputConnectors = new ImpObservableCollection<ConnectorViewModel>();
                    outputConnectors.ItemsAdded += outputConnectors_ItemsAdded;
                    outputConnectors.ItemsRemoved += outputConnectors_ItemsRemoved;
                }
                return outputConnectors;
            }
        }

        /// <summary>
        /// Builds a new list on every read from the connections of all inputs, then all outputs, so
        /// the result is a snapshot and adding to it does not change the node.
        /// </summary>
        public ICollection<ConnectionViewModel> AttachedConnections
        {
            get
            {
                List<ConnectionViewModel> items = new List<ConnectionViewModel>();

                foreach (ConnectorViewModel c in InputConnectors)
                {
                    items.AddRange(c.AttachedConnections);
                }

                foreach (ConnectorViewModel c in OutputConnectors)
                {
                    items.AddRange(c.AttachedConnections);
                }

                return items;
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged("IsSelected");

                    if (IsSelectedChanged != null)
                        IsSelectedChanged(this, EventArgs.Empty);
                }
            }
        }
        public event EventHandler<EventArgs> IsSelectedChanged;

        #endregion


        #region Private Event Handlers

        /// <summary>
        /// Runs for every connector added to InputConnectors and claims it for this node as an
        /// input; the output handler does the same with Output.
        /// </summary>
        void inputConnectors_ItemsAdded(object sender, CollectionItemsChangedEventArgs e)
        {
            foreach (ConnectorViewModel c in e.Items)
            {
                c.ParentNode = this;
                c.Type = ConnectorType.Input;
            }
        }

        void inputConnectors_ItemsRemoved(object sender, CollectionItemsChangedEventArgs e)
        {
            foreach (ConnectorViewModel c in e.Items)
            {
                // A removed connector loses its node and direction, so a connector moved between
                // collections takes the state of the collection it was last added to.
                c.ParentNode = null;
                c.Type = ConnectorType.Undefined;
            }
        }

        void outputConnectors_ItemsAdded(object sender, CollectionItemsChangedEventArgs e)
        {
            foreach (ConnectorViewModel c in e.Items)
            {
                c.ParentNode = this;
                c.Type = ConnectorType.Output;
            }
        }

        void outputConnectors_ItemsRemoved(object sender, CollectionItemsChangedEventArgs e)
        {
            foreach (ConnectorViewModel c in e.Items)
            {
                c.ParentNode = null;
                c.Type = ConnectorType.Undefined;
            }
        }



        #endregion

        /// <summary>
        /// Subscribes only the parameters present at the time of the call, and each call adds
        /// another subscription, so calling it twice makes eh run twice per change.
        /// </summary>
        public void SetBlockParametersChangeEventHandler(EventHandler<EventArgs> eh)
        {
            foreach (var param in Parameters)
            {
                param.ParameterValueChanged += new EventHandler<EventArgs>(eh.Invoke);
            }
        }

        public void SetBlockTitleChangeEventHandler(EventHandler<EventArgs> eh)
        {
            NameChanged += new EventHandler<EventArgs>(eh.Invoke);
        }

        public void SetBlockParametersParent()
        {
            foreach (var param in Parameters)
            {
                param.Parent = this;
            }
        }

        /// <summary>
        /// Register layout: ID, block type, X, Y, then either the name registers or 65535, then the
        /// parameter count, then for each parameter a type code followed by its data words.
        /// Example: block 3 at (120, 40) with its default name and no parameters gives {3, type,
        /// 120, 40, 65535, 0}.
        /// </summary>
        public UInt16[] SerializeBlock()
        {
            List<UInt16> result = new List<UInt16>();
            result.Add((UInt16)this.ID);

            // The block type comes from the runtime type name: a type
            // DownloadTool.Blocks.Logic.Block.LogicAnd becomes Logic_Block_LogicAnd after both
            // replacements, which parses to 80.
            string typeName = this.GetType().ToString().Replace("DownloadTool.Blocks.","");
            typeName = typeName.Replace(".", "_");

            eBlockType type;
            // If the name matches no member, TryParse leaves type at 0, so the block is sent as
            // AnalogIO_Block_AnalogIOInput.
            Enum.TryParse(typeName, out type);

            result.Add((UInt16)type);
            result.Add((UInt16)this.X);
            result.Add((UInt16)this.Y);

            if (this.Name != original_UIName) 
                result.AddRange(Common.makeModbusRegsFromTxt(this.Name));
            else
                result.Add(65535); // 65535 if default

            result.Add((UInt16)this.Parameters.Count);

            foreach (ParameterViewModel param in this.Parameters)
            {
                string returnType;
                // Value is dynamic, so the SerializeParameter overload is chosen by the runtime
                // type of the value, and returnType names the matching eParameterType member; an
                // unknown name gives code 0.
                UInt16[] data =  Common.SerializeParameter(param.Value, out returnType);

                eParameterType parameterType;
                Enum.TryParse(returnType, out parameterType);

                result.Add((UInt16)parameterType);
                result.AddRange(data);
            }

            return result.ToArray();
        }


        /// <summary>
        /// The numbers are the block codes written to the device, so members must keep both their
        /// values and their names, because names are matched against runtime type names. Members
        /// without a value continue from the previous one, so ButtonsDimmer2 is 11 and
        /// ModbusRtuDeviceStatus is 116.
        /// </summary>
        public enum eBlockType
        {            
            /* Analog IO */
            AnalogIO_Block_AnalogIOInput = 0,
            AnalogIO_Block_AnalogIOOutput,

            /* Buttons */            
            Buttons_Block_ButtonsDimmer1 = 10,
            Buttons_Block_ButtonsDimmer2,
            Buttons_Block_ButtonsLongPress, 

            /* Compare */            
            Compare_Block_CompareGreater = 20,

            /* Communication */            
            Communication_Block_CommunicationCustom4BitBusWrite = 25,

            /* Control */            
            Control_Block_ControlJalousieAngle = 30,
            Control_Block_ControlJalousieOneButton,
            Control_Block_ControlJalousieTwoButtons,
            Control_Block_Control3Step,
            Control_Block_ControlActuator3p,

            /* Digital IO */            
            DigitalIO_Block_DigitalIOInput = 40,
            DigitalIO_Block_DigitalIOOutput,

            /* Device */
            Device_Block_DeviceDisplayBrightnessWrite = 50,
            Device_Block_DeviceInternalSensorRead,

            /* Logic */            
            Logic_Block_LogicAnd = 80,
            Logic_Block_LogicAnd4,
            Logic_Block_LogicAnd8,
            Logic_Block_LogicOr,
            Logic_Block_LogicOr4,
            Logic_Block_LogicOr8,
            Logic_Block_LogicXor,
            Logic_Block_LogicXor4,
            Logic_Block_LogicXor8,
            Logic_Block_LogicInvert,
            Logic_Block_LogicFlipFlopRS,

            /* Math */            
            Math_Block_MathExpression = 100,            

            /* ModbusRTU */
            ModbusRTU_Block_ModbusRtuCoilRead = 110,
            ModbusRTU_Block_ModbusRtuCoilWrite,
            ModbusRTU_Block_ModbusRtuDiscreteInputRead,
            ModbusRTU_Block_ModbusRtuInputRegRead,
            ModbusRTU_Block_ModbusRtuHoldingRegRead,
            ModbusRTU_Block_ModbusRtuHoldingRegWrite,
            ModbusRTU_Block_ModbusRtuDeviceStatus,            
            ModbusRTU_Block_ModbusRtuInputRegRead32 = 120,
            ModbusRTU_Block_ModbusRtuHoldingRegRead32,

            /* Regulation */
            Regulation_Block_RegulationPI = 130,

            /* Script */
            Script_Block_ScriptLua_8_4 = 140,

            /* Time */            
            Time_Block_TimeDelayOn = 150,
            Time_Block_TimeDelayOff,
            Time_Block_TimeAlarm,
            Time_Block_TimeScheduleOnePeriod,
            Time_Block_TimeScheduleTwoPeriods,
            Time_Block_TimeScheduleFourPeriods,            

            /* Tools */            
            Tools_Block_ToolsBitCombiner16 = 160,
            Tools_Block_ToolsBitCombiner8,
            Tools_Block_ToolsBitExtractor,
            Tools_Block_ToolsDemux2,
            Tools_Block_ToolsDemux4,
            Tools_Block_ToolsLimiter,
            Tools_Block_ToolsMux2,
            Tools_Block_ToolsMux4,
            Tools_Block_ToolsNoDataDetector,
            Tools_Block_ToolsResetDevice,
            Tools_Block_ToolsScaleGainOffset,
            Tools_Block_ToolsScaleRange,            

            /* Values */            
            Values_Block_ValuesDecimal = 180,
            Values_Block_ValuesGlobalValueInput,
            Values_Block_ValuesGlobalValueOutput,
            Values_Block_ValuesUserVarBitSet,
            Values_Block_ValuesUserVarBitClear,
            Values_Block_ValuesUserVarRead,
            Values_Block_ValuesUserVarWrite,            

            /* ModbusTCP */
            ModbusTCP_Block_ModbusTcpCoilRead = 200,
            ModbusTCP_Block_ModbusTcpCoilWrite,
            ModbusTCP_Block_ModbusTcpDiscreteInputRead,
            ModbusTCP_Block_ModbusTcpInputRegRead,
            ModbusTCP_Block_ModbusTcpHoldingRegRead,
            ModbusTCP_Block_ModbusTcpHoldingRegWrite,
            ModbusTCP_Block_ModbusTcpDeviceStatus,
            ModbusTCP_Block_ModbusTcpInputRegRead32 = 210,
            ModbusTCP_Block_ModbusTcpHoldingRegRead32
        }

        /// <summary>
        /// Writes a header line, a $Block_ID key, then Key=Value lines: the full runtime type name,
        /// X and Y cut to whole numbers, the name, then one line per parameter. Returns false on
        /// any exception, and lines already written stay in the stream.
        /// </summary>
        public bool WriteToStream(System.IO.StreamWriter file)
        {
            try
            {
                // block header
                file.WriteLine("***** Block_{0} *****", this.ID);
                file.WriteLine("$Block_{0}", this.ID);

                // block definition
                file.WriteLine("Type=" + this.GetType());
                file.WriteLine("X=" + ((short)(this.X)));
                file.WriteLine("Y=" + ((short)(this.Y)));
                file.WriteLine("Name=" + this.Name);

                // BLOCK PARAMETERS

                foreach (ParameterViewModel param in this.Parameters)
                {
                    // A parameter whose Value is null throws here, so the method returns false
                    // after only part of the block has been written.
                    string valueStr = param.Value.ToString();
                    // Turns CRLF, a lone CR or a lone LF into the two characters backslash and n,
                    // so a multi-line value such as "a\r\nb" stays on one line as a\nb.
                    string valueStrReplaced = Regex.Replace(valueStr, @"\r\n?|\n", "\\n");

                    file.WriteLine(param.Name + "=" + valueStrReplaced);
                }

                
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
    }
}

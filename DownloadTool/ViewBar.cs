/*
 * Models a bar widget for the designer. It keeps the bar's range, step, colors and orientation,
 * and mirrors each change into an LVGL preview object once the element has a parent. Property
 * setters push single changes through LVGL calls, while UpdateLVGLObject resends the whole state
 * in one pass. WriteToStream saves the settings as key=value lines. CopyFrom duplicates another
 * bar under LoadMode, so the orientation setter leaves the copied size untouched, and colors are
 * stored already reduced to RGB565 precision.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using Utils;

namespace DownloadTool
{
    /// <summary>
    /// Bar element; anything not declared here, such as Name, the position and size, widjetID,
    /// Parent and LoadMode, is inherited from ViewElement.
    /// </summary>
    [Serializable()]
    public class ViewBar : ViewElement
    {
        private eBarType _barType = eBarType.Enabled;

        /// <summary>
        /// Default colors come from MainVar and are assigned straight to the fields, so they skip
        /// the RGB565 rounding that the setters apply.
        /// </summary>
        private Color _backColor = MainVar.DefSliderColor;
        private Color _indicatorColor = MainVar.DefSliderIndColor;
        /// <summary>
        /// The default range is 0 to 100 in steps of 1; the three values are sent to LVGL together
        /// through setRange.
        /// </summary>
        private short _min = 0;
        private short _max = 100;
        private UInt16 _step = 1;


        /// <summary>
        /// New bars start horizontal at 200 by 20 pixels.
        /// </summary>
        public ViewBar()
        {
            wType = WidgetType.Bar;
            Width = 200;
            Height = 20;
        }

        /// <summary>
        /// Resends size, range and both colors to the preview object and does nothing without a
        /// parent; within this class, values set while detached reach LVGL only through this call.
        /// </summary>
        public override void UpdateLVGLObject()
        {
            if (Parent == null) return;

            LVGL.ChangeObjectSize(widjetID, Width, Height);
            setRange();
            LVGL.ChangeBgColor(widjetID, BackColor);
            LVGL.ChangeObjectPartColor(widjetID, IndicatorColor, LVGL.lvgl_Object_Part.LV_PART_INDICATOR);
        }

        protected virtual void UpdateReadOnly()
        {
            SetReadOnly("UserVariableID", new eSliderType[] { eSliderType.Dimming });
        }
        private void SetReadOnly(string propName, eSliderType[] btnTypes)
        {
            if (Program.IsInDesignMode()) return;
        }



	    /// <summary>
	    /// Write-only trigger: assigning any value reruns UpdateReadOnly, and RefreshProperties.All
	    /// makes the property grid re-read every property afterwards.
	    /// </summary>
	    [RefreshProperties(RefreshProperties.All)]
        public bool DoRefresh
        {
            set
            {
                UpdateReadOnly();
            }
        }

        [Category("Element"),ReadOnly(false), RefreshProperties(RefreshProperties.All), Browsable(false)]
        public eBarType BarType
        {
            get { return _barType; }
            // The type is stored as given; the read-only rules are refreshed only at run time, not
            // while hosted by the designer.
            set {
                _barType = value;
                if (!Program.IsInDesignMode()) UpdateReadOnly();
            }
        }

        #region Colores

        [Category("Element"), ReadOnly(false),DefaultValue(typeof(Color), "0xC8E0F0")]
        [LDescription("pDescrBgColor")]
        [LDisplayName("pBgColor")]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color BackColor
        {
            get { return _backColor; }
            // Transparent is kept as is because RGB565 has no alpha; any other color goes through
            // a round trip to RGB565, so the stored and previewed color is limited to what a
            // 16-bit value can express.
            set {
                // Se redondea el color
                if (value == Color.Transparent)
                    _backColor = value;
                else
                    _backColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
                if (Parent != null) LVGL.ChangeBgColor(widjetID, _backColor);
            }
        }

        [Category("Element"), ReadOnly(false), DefaultValue(typeof(Color), "0x2094F0")]
        [LDescription("pDescrIndicatorColor")]
        [LDisplayName("pIndicatorColor")]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color IndicatorColor
        {
            get { return _indicatorColor; }
            // Same rounding as BackColor, but the preview update targets only the indicator part
            // of the bar, not its background.
            set
            {
                // Se redondea el color
                if (value == Color.Transparent)
                    _indicatorColor = value;
                else
                    _indicatorColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
                if (Parent != null) LVGL.ChangeObjectPartColor(widjetID, _indicatorColor, LVGL.lvgl_Object_Part.LV_PART_INDICATOR);
            }
        }
        #endregion

        #region Propiedades de la barra

        [Category("Element")]
        [LDisplayName("pMinValue")]
        [LDescription("pMinValueDescr")]
        public Int16 MinValue
        {
            get { return _min; }
            // Each bound setter sends the full min/max/step triple, so during CopyFrom the new
            // minimum reaches LVGL paired with the old maximum until MaxValue is set next.
            set
            {
                _min = value;
                setRange();
            }
        }

        [Category("Element")]
        [LDisplayName("pMaxValue")]
        [LDescription("pMaxValueDescr")]
        public Int16 MaxValue
        {
            get { return _max; }
            set
            {
                _max = value;
                setRange();
            }
        }
        
        [Category("Element")]
        [LDisplayName("pStepSize")]
        [LDescription("pStepSizeDescr")]
        public UInt16 StepSize
        {
            get { return _step; }
            set { _step = value;
                setRange();
            }
        }
        /// <summary>
        /// Does nothing until the bar has a parent.
        /// </summary>
        private void setRange()
        {
            if (Parent != null) LVGL.SetRange(widjetID, MinValue, MaxValue, StepSize);
        }
        
        [Category("Element"),DefaultValue(false)]
        [LDisplayName("pVerticalMode")]
        [LDescription("pVerticalModeDescr")]
        public bool VerticalMode
        {
            get { return _verticalMode; }
            // A real change swaps width and height, so 200x20 becomes 20x200, and tells LVGL the
            // new mode; under LoadMode only the flag changes, which keeps sizes that were loaded
            // or copied, and setting the same value does nothing.
            set
            {
                if (_verticalMode != value)
                {
                    _verticalMode = value;
                    if (!LoadMode)
                    {
                        int a = Width;
                        int b = Height;
                        Width = b;
                        Height = a;
                        if (Parent != null) LVGL.SetModeVertical(widjetID, _verticalMode ? 1 : 0);
                    }
                }
            }
        }

        #endregion //Propiedades de la barra



        #region Using IO
        [Category("Element")]
        [LDisplayName("pUserVarID")]
        [LDescription("pUserVarIDDescr3")]
        [Editor(typeof(UserVarIDEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(UserVarIDConverter))]
        public override eUserVarId UserVariableID { get; set; }
        #endregion //Using IO


        #region Implementación Funciones interface IViewElement

        /// <summary>
        /// Writes a banner line and a $Name line, then one key=value line per setting: enums as
        /// numbers, VerticalMode as True or False, and colors as RGB565 numbers with 4 marking
        /// transparent. Any exception returns false, and the lines already written stay in the
        /// stream.
        /// </summary>
        public override bool WriteToStream(StreamWriter f)
        {
            try
            {
                f.WriteLine("***** {0} *****", Name);
                f.WriteLine("${0}", Name);
                f.WriteLine("BarType=" + ((ushort)BarType).ToString());
                f.WriteLine("MinValue=" + MinValue.ToString());
                f.WriteLine("MaxValue=" + MaxValue.ToString());
                f.WriteLine("StepSize=" + StepSize.ToString());
                f.WriteLine("UserVariableID=" + ((ushort)UserVariableID).ToString());
                f.WriteLine("Width=" + this.Width.ToString());
                f.WriteLine("Height=" + this.Height.ToString());
                f.WriteLine("PositionX=" + this.PositionX.ToString());
                f.WriteLine("PositionY=" + this.PositionY.ToString());
                f.WriteLine("VerticalMode=" + VerticalMode.ToString());
                if (BackColor == Color.Transparent)
                    f.WriteLine("BackColor=4");
                else
                    f.WriteLine("BackColor=" + MainVar.Color_to_RGB565(BackColor).ToString());

                if (IndicatorColor == Color.Transparent)
                    f.WriteLine("IndicatorColor=4");
                else
                    f.WriteLine("IndicatorColor=" + MainVar.Color_to_RGB565(IndicatorColor).ToString());
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Sources that are not bars are ignored, and Name is copied only when withName is set.
        /// LoadMode stays raised during the copy so that VerticalMode does not swap the Width and
        /// Height that were just copied.
        /// </summary>
        public override void CopyFrom(ViewElement fromEl, bool withName = false)
        {
            ViewBar barEl = fromEl as ViewBar;
            if (barEl == null) return;
            LoadMode = true;
            if (withName) Name = fromEl.Name;

            PositionX = barEl.PositionX;
            PositionY = barEl.PositionY;
            UserVariableID = barEl.UserVariableID;
            Width = barEl.Width;
            Height = barEl.Height;
            VerticalMode = barEl.VerticalMode;
            BackColor = barEl.BackColor;
            IndicatorColor = barEl.IndicatorColor;
            BarType = barEl.BarType;
            MinValue = barEl.MinValue;
            MaxValue = barEl.MaxValue;
            StepSize = barEl.StepSize;

            LoadMode = false;
        }
        #endregion //Implementación interface IViewElement
    }
}

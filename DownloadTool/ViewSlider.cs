/*
 * Describes a slider widget bound to a user variable, with a value range, a step size, an optional
 * vertical orientation and separate background, indicator and knob colors, and mirrors these onto
 * an LVGL object. The range setters all go through setRange, which sends min, max and step
 * together once the element has a Parent. SliderType controls which properties the property grid
 * lets the user edit, by rewriting ReadOnlyAttribute flags through reflection. CopyFrom sets
 * LoadMode around a bulk copy so the orientation setter does not swap the copied dimensions, and
 * WriteToStream saves everything as key=value lines.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows;
using System.Linq;
using DownloadTool;
using Utils;
using System.Reflection;

namespace DownloadTool
{
    /// <summary>
    /// View Slider
    /// </summary>
    [Serializable()]
    public class ViewSlider : ViewElement
    {
        #region - Vars -

        /// <summary>
        /// Holds the SliderType value that SetReadOnly compares against each allowed-type list.
        /// </summary>
        private eSliderType _buttonType = eSliderType.Dimming;
        private short _minValue = 0;
        private short _maxValue = 100;
        private ushort _stepSize = 1;
        private Color _backColor = MainVar.DefSliderColor;
        private Color _indicatorColor = MainVar.DefSliderIndColor;
        private Color _knobColor = MainVar.DefSliderKnobColor;

        #endregion

        #region - Constructor -

        /// <summary>
        /// Starts as a horizontal slider of 100 by 10.
        /// </summary>
        public ViewSlider()
        {
            wType = WidgetType.Slider;
            Width = 100;
            Height = 10;

        }

        #endregion

        #region - Methods -

        /// <summary>
        /// Reapplies size, the three part colors and the range, and does nothing while Parent is
        /// null. Orientation is not resent here; only the VerticalMode setter sends it.
        /// </summary>
        public override void UpdateLVGLObject()
        {
            if (this.Parent == null) return;

            LVGL.ChangeObjectSize(widjetID, Width, Height);
            LVGL.ChangeBgColor(widjetID, BackColor);
            LVGL.ChangeObjectPartColor(widjetID, IndicatorColor, LVGL.lvgl_Object_Part.LV_PART_INDICATOR);
            LVGL.ChangeObjectPartColor(widjetID, KnobColor, LVGL.lvgl_Object_Part.LV_PART_KNOB);
            setRange();
        }


        #endregion

        #region - [PROPERTIES] -

        /// <summary>
        /// With these lists, MinValue, MaxValue, StepSize and UserVariableID are editable only when
        /// SliderType is Dimming, and read-only for every other type.
        /// </summary>
        protected virtual void UpdateReadOnly()
        {
            SetReadOnly("MinValue", new eSliderType[] { eSliderType.Dimming });
            SetReadOnly("MaxValue", new eSliderType[] { eSliderType.Dimming });
            SetReadOnly("StepSize", new eSliderType[] { eSliderType.Dimming });
            SetReadOnly("UserVariableID", new eSliderType[] { eSliderType.Dimming });


        }
        /// <summary>
        /// Sets the isReadOnly field of the property's ReadOnlyAttribute, found through
        /// MainVar.AttributeField, to true unless _buttonType appears in btnTypes. It is skipped in
        /// the designer. The descriptor is looked up by type rather than by this instance.
        /// </summary>
        void SetReadOnly(string propName, eSliderType[] btnTypes)
        {
            if (Program.IsInDesignMode()) return;

            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(this.GetType())[propName];
            ReadOnlyAttribute attrib = descriptor.Attributes[typeof(ReadOnlyAttribute)] as ReadOnlyAttribute;
            // If the property has no ReadOnlyAttribute or the field is not found, the flag is left
            // unchanged.
            if (attrib != null)
            {
                FieldInfo isReadOnly = MainVar.AttributeField(attrib, "isReadOnly");
                if (isReadOnly != null)
                    isReadOnly.SetValue(attrib, !Array.Exists(btnTypes, x => x == _buttonType));
            }
        }
        /// <summary>
        /// A write-only trigger: assigning any value reapplies the read-only flags, and
        /// RefreshProperties.All makes the grid redraw.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public bool DoRefresh
        {
            set
            {
                UpdateReadOnly();
            }
        }

        [LDisplayName("pSliderType")]
        [LDescription("pSliderTypeDescr")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [ReadOnly(false), Category("Element"), RefreshProperties(RefreshProperties.All)]
        public eSliderType SliderType
        {
            get
            {
                return _buttonType;
            }

            set
            {
                // Outside the designer, a type change immediately re-evaluates which range
                // properties are editable and repaints the control.
                _buttonType = value; if (!Program.IsInDesignMode()) { UpdateReadOnly(); this.Invalidate(); }
            }
        }

        [LDisplayName("pMinValue2"), LDescription("pMinValueDescr2"), Category("Element")]
        public short MinValue
        {
            get
            {
                return _minValue;
            }

            // Each change resends min, max and step together through setRange.
            set
            {
                if (value > 32767) value = 0;
                _minValue = value;
                setRange();
            }
        }

        [LDisplayName("pMaxValue2"), LDescription("pMaxValueDescr2"), Category("Element")]
        public short MaxValue
        {
            get
            {
                return _maxValue;
            }

            // Like MinValue, each change resends the whole range through setRange.
            set
            {
                if (value > 32767) value = 32767;
                _maxValue = value;
                setRange();
            }
        }


        /// <summary>
        /// Unsigned, so the step cannot be negative; it is also resent through setRange.
        /// </summary>
        [LDisplayName("pStepSize2"), LDescription("pStepSizeDescr2"), Category("Element")]
        public ushort StepSize
        {
            get
            {
                return _stepSize;
            }

            set
            {
                _stepSize = value;
                setRange();
            }
        }


        [DefaultValue(false), LDisplayName("pVerticalMode")]
        [LDescription("pVerticalModeDescr")]
        [Category("Element")]
        public bool VerticalMode
        {
            get
            {
                return _verticalMode;
            }

            set
            {
                // A real change outside LoadMode swaps Width and Height, so 100x10 becomes 10x100,
                // and tells LVGL 1 for vertical or 0 for horizontal when attached. In LoadMode
                // only the flag changes, so dimensions that were already copied stay as they are.
                if (_verticalMode != value)
                {
                    _verticalMode = value;
                    if (!LoadMode)
                    {
                        int x = Width;
                        int y = Height;
                        Width = y;
                        Height = x;
                        if (this.Parent != null) LVGL.SetModeVertical(widjetID, _verticalMode ? 1 : 0);
                    }
                }
            }
        }

        [DefaultValue(typeof(Color), "0xC8E0F0"), LDescription("pDescrBgColor"), LDisplayName("pBgColor")]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor)), ReadOnly(false), Category("Element")]
        public Color BackColor
        {
            get
            {
                return _backColor;
            }

            set
            {
                // Transparent is kept; other colors are round-tripped through RGB565, so the
                // stored value matches what WriteToStream saves. The indicator and knob colors
                // follow the same rule.
                if (value == Color.Transparent)
                    _backColor = value;
                else
                    _backColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));

                if (this.Parent != null) LVGL.ChangeBgColor(widjetID, _backColor);
            }
        }

        [DefaultValue(typeof(Color), "0x2094F0"), LDescription("pDescrIndicatorColor"), LDisplayName("pIndicatorColor")]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor)), ReadOnly(false), Category("Element")]
        public Color IndicatorColor
        {
            get
            {
                return _indicatorColor;
            }

            set
            {
                if (value == Color.Transparent)
                    _indicatorColor = value;
                else
                    _indicatorColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));

                if (this.Parent != null) LVGL.ChangeObjectPartColor(widjetID, _indicatorColor, LVGL.lvgl_Object_Part.LV_PART_INDICATOR);
            }
        }


        [DefaultValue(typeof(Color), "0x2094F0"), LDescription("pDescrKnobColor"), LDisplayName("pKnobColor")]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor)), ReadOnly(false), Category("Element")]
        public Color KnobColor
        {
            get
            {
                return _knobColor;
            }

            set
            {
                if (value == Color.Transparent)
                    _knobColor = value;
                else
                    _knobColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));

                if (this.Parent != null) LVGL.ChangeObjectPartColor(widjetID, _knobColor, LVGL.lvgl_Object_Part.LV_PART_KNOB);
            }
        }

        /// <summary>
        /// Sends MinValue, MaxValue and StepSize in a single LVGL call. It is skipped while
        /// detached, so a detached slider gets its range later, when UpdateLVGLObject runs.
        /// </summary>
        void setRange()
        {
            if (this.Parent != null) LVGL.SetRange(widjetID, MinValue, MaxValue, StepSize);
        }



        /// <summary>
        /// Keeps the ID in this class's own auto-property backing field rather than going through
        /// the base property, and changing it pushes nothing to LVGL.
        /// </summary>
        [LDisplayName("pUserVarID")]
        [LDescription("pUserVarIDDescr3")]
        [Editor(typeof(UserVarIDEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(UserVarIDConverter))]
        [Category("Element")]
        public override eUserVarId UserVariableID
        {
            get; set;
        }


        #endregion

        #region - Methods (Read/Write/Copy) - 

        /// <summary>
        /// Writes the header, the $Name line and one key=value line per setting. SliderType and
        /// UserVariableID are written as numbers and VerticalMode as True or False. Returns false
        /// if any write throws.
        /// </summary>
        public override bool WriteToStream(StreamWriter f)
        {

            try
            {
                f.WriteLine("***** {0} *****", this.Name);
                f.WriteLine("${0}", this.Name);
                f.WriteLine("SliderType=" + ((ushort)SliderType));
                f.WriteLine("MinValue=" + MinValue.ToString());
                f.WriteLine("MaxValue=" + MaxValue.ToString());
                f.WriteLine("StepSize=" + StepSize.ToString());
                f.WriteLine("VerticalMode=" + VerticalMode.ToString());
                f.WriteLine("UserVariableID=" + ((ushort)UserVariableID));
                f.WriteLine("Width=" + Width.ToString());
                f.WriteLine("Height=" + Height.ToString());
                f.WriteLine("PositionX=" + PositionX.ToString());
                f.WriteLine("PositionY=" + PositionY.ToString());
                // Transparent is written as the marker 4; the indicator and knob colors use the
                // same rule.
                if (BackColor == Color.Transparent)
                    f.WriteLine("BackColor=4");
                else
                    f.WriteLine("BackColor=" + MainVar.Color_to_RGB565(BackColor));
                if (IndicatorColor == Color.Transparent)
                    f.WriteLine("IndicatorColor=4");
                else
                    f.WriteLine("IndicatorColor=" + MainVar.Color_to_RGB565(IndicatorColor));
                if (KnobColor == Color.Transparent)
                    f.WriteLine("KnobColor=4");
                else
                    f.WriteLine("KnobColor=" + MainVar.Color_to_RGB565(KnobColor));
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Width and Height are copied before VerticalMode, and LoadMode stops that setter from
        /// swapping them again, so the target ends with the source's own dimensions whatever its
        /// previous orientation. The range setters still call setRange, so an attached slider
        /// resends its range several times during the copy.
        /// </summary>
        public override void CopyFrom(ViewElement fromEl, bool withName = false)
        {
            ViewSlider jedi = fromEl as ViewSlider;
            if (jedi == null)
                return;

            LoadMode = true;
            if(withName)
                this.Name = fromEl.Name;

            PositionX = jedi.PositionX;
            PositionY = jedi.PositionY;
            SliderType = jedi.SliderType;
            MaxValue = jedi.MaxValue;
            MinValue = jedi.MinValue;
            StepSize = jedi.StepSize;
            UserVariableID = jedi.UserVariableID;
            Width = jedi.Width; ;
            Height = jedi.Height;
            VerticalMode = jedi.VerticalMode;
            BackColor = jedi.BackColor;
            IndicatorColor = jedi.IndicatorColor;
            KnobColor = jedi.KnobColor;

            // Cleared at the end, so LoadMode is false after any copy that gets this far.
            LoadMode = false;
        }

    }
    #endregion




}

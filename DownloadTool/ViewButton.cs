/*
 * Models a button widget for the display editor. It keeps the button's type, range, texts, colors
 * and mode, mirrors each change into the LVGL preview through widjetID once the element has a
 * parent, and writes the settings as key=value lines. The ButtonType setter resets the range and
 * calls UpdateReadOnly, which rewrites the ReadOnly and Browsable attributes so the property grid
 * offers only the fields that type uses. Virtual mode blanks text, colors and shadow in the
 * preview while keeping the stored text. CopyFrom runs under LoadMode, so ViewElement refreshes
 * the preview once at the end.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using Utils;

namespace DownloadTool
{
    public class ViewButton : ViewElement
    {
        private eButtonType _buttonType = eButtonType.OnOff;
        private Boolean _toggleMode = false;
        private string _text = "Text";
        private string _textPressed = "";
        /// <summary>
        /// Set by the FontSize setter outside load mode: true when the last assignment changed the
        /// size, false when it assigned the same size again.
        /// </summary>
        protected internal Boolean newSize = false;
        private eFontSize _fontSize = eFontSize.F16;
        private Font _font = null;
        private Color _textColor = MainVar.DefButtonTextColor;
        private Color _textColorPressed = MainVar.DefButtonTextColor;
        private Color _buttonColor = MainVar.DefButtonColor;
        private Color _buttonColorPressed = MainVar.DefButtonColorPressed;
        private bool _virtualMode = false;
        /// <summary>
        /// Min and max are short and step is ushort, the types passed to LVGL.SetRange and written
        /// by WriteToStream. The default 0..1 with step 1 matches what the ButtonType setter gives
        /// OnOff.
        /// </summary>
        private short _min = 0, _max = 1;
        private ushort _step = 1;

        


        public ViewButton() : base()
        {
            // Setting wType through ViewElement renames a new element from "ViewElement" to
            // "Button_". The size is in display units, which ViewElement scales by zoom.
            wType = WidgetType.Button;
            this.Width = 100; this.Height = 20;
        }

        public override void UpdateLVGLObject()
        {
            // Every LVGL call here waits until the element has a parent, the same guard the
            // setters use.
            if (Parent == null) return;
            if (VirtualMode)
            {
                // Virtual mode draws the button as an invisible area: empty text, transparent text
                // and background, and no shadow, keeping only the size.
                LVGL.ChangeText(this.widjetID, "");
                LVGL.ChangeTextColor(this.widjetID, System.Drawing.Color.Transparent);
                LVGL.ChangeBgColor(this.widjetID, System.Drawing.Color.Transparent);
                LVGL.ChangeObjectSize(widjetID, this.Width, this.Height);
                LVGL.ChangeShadowWidth(this.widjetID, 0);
            }
            else
            {
                // The non-virtual branch resends every visual setting, because an earlier virtual
                // mode may have blanked them.
                LVGL.ChangeText(this.widjetID, this.Text);
                LVGL.ChangeFontSize(this.widjetID, LVGL.FontSize2Lvgl(FontSize));
                LVGL.ChangeTextColor(this.widjetID, TextColor);
                LVGL.ChangeBgColor(this.widjetID, ButtonColor);
                LVGL.ChangeObjectSize(widjetID, this.Width, this.Height);
                LVGL.ChangeShadowWidth(this.widjetID, 1);
            }
            // The range is sent in both modes.
            setRange();
        }


        protected override void UpdateReadOnly()
        {
            // Each call makes the property editable only while the current ButtonType is in the
            // list. For example, MinValue is read-only for OnOff but editable for Dimming.
            SetReadOnly("MinValue", new eButtonType[] { eButtonType.Dimming, eButtonType.Increment, eButtonType.Decrement, eButtonType.Single_Step_Decrement, eButtonType.Single_Step_Increment, eButtonType.Scroll });
            SetReadOnly("MaxValue", new eButtonType[] { eButtonType.Dimming, eButtonType.Increment, eButtonType.Decrement, eButtonType.Single_Step_Decrement, eButtonType.Single_Step_Increment, eButtonType.Scroll });
            SetReadOnly("StepSize", new eButtonType[] { eButtonType.Dimming, eButtonType.Increment, eButtonType.Decrement, eButtonType.Single_Step_Decrement, eButtonType.Single_Step_Increment, eButtonType.Scroll });
            // UserVariableID is editable for these eight types, which include OnOff and
            // OnDuringPress, the two types the range properties leave out.
            SetReadOnly("UserVariableID", new eButtonType[] { eButtonType.OnOff, eButtonType.Dimming, eButtonType.Increment, eButtonType.Decrement, eButtonType.Single_Step_Decrement, eButtonType.Single_Step_Increment, eButtonType.Scroll, eButtonType.OnDuringPress });
            // ToggleMode is shown and editable only for OnOff. The pressed text and colors are
            // shown only while toggle mode is on.
            SetReadOnly("ToggleMode", _buttonType != eButtonType.OnOff);
            SetBrowsable("ToggleMode", _buttonType == eButtonType.OnOff);
            SetBrowsable("TextPressed", _toggleMode);
            SetBrowsable("TextColorPressed", _toggleMode);
            SetBrowsable("ButtonColorPressed", _toggleMode);
            SetBrowsable("StepSize", _buttonType == eButtonType.Increment || _buttonType == eButtonType.Decrement || _buttonType == eButtonType.Dimming || _buttonType == eButtonType.Scroll);
        }
        /// <summary>
        /// Assigning any value re-applies the attribute state, and RefreshProperties.All makes the
        /// grid re-read every property. Unlike ViewElement.DoRefresh, this one does not call
        /// MainVar.SetChanged.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public bool DoRefresh { set { UpdateReadOnly(); } }

        [Category("Element"), ReadOnly(false), RefreshProperties(RefreshProperties.All), LDisplayName("pButtonType"), LDescription("pButtonTypeDescr"), TypeConverter(typeof(EnumTypeConverter))]
        public eButtonType ButtonType
        {
            get { return _buttonType; }
            set
            {
                // Assigning the current type does nothing, so the range is reset only on a real
                // change.
                if (_buttonType != value)
                {
                    _buttonType = value;
                    switch(_buttonType) {
                        case eButtonType.OnOff:
                        case eButtonType.OnDuringPress :
                            // The on/off types always get the fixed range 0..1.
                            _min = 0; _max = 1;
                            break;
                        default :
                            // Other types get max 100 and keep the current min. For example, OnOff
                            // (0..1) switched to Dimming becomes 0..100, but a min of 10 set
                            // earlier stays 10.
                            _max = 100;
                            break;
                    }
                    // The read-only and browsable flags follow the new type.
                    UpdateReadOnly();
                }
            }
        }

        [Category("Element"), LDisplayName("pToggleMode"), RefreshProperties(RefreshProperties.All), ReadOnly(true), Browsable(false), LDescription("pToggleModeDescr")]
        public bool ToggleMode 
        { 
            get { return _toggleMode; }
            set {
                // Acts only on a change; UpdateReadOnly then shows or hides the pressed text and
                // colors.
                if (value == _toggleMode) return;
                _toggleMode = value;
                UpdateReadOnly();
            }
        }

        [Category("Element"), LDisplayName("pText"), RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(true)]
        public string Text
        {
            // In virtual mode the getter returns an empty string while _text keeps its value.
            // WriteToStream and CopyFrom therefore read _text directly so the text survives.
            get { if (VirtualMode) return ""; else return _text; }
            set
            {
                // Null is ignored, so _text never becomes null. The preview is sent this.Text,
                // which is empty in virtual mode.
                if (value != null)
                {
                    _text = value;
                    if (Parent != null)
                    LVGL.ChangeText(this.widjetID, this.Text);
                }
            }
        }

        [Category("Element"), LDisplayName("pTextPressed"), RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(false), LDescription("pTextPressedDescr")]
        public string TextPressed
        {
            get { return _textPressed; }
            set
            {
                _textPressed = value;
            }
        }

        [Category("Element"), ReadOnly(false), LDisplayName("pFontSize"), LDescription("pDescrFontSize")]
        public eFontSize FontSize
        {
            get { return _fontSize; }
            set
            {
                eFontSize oldFS = _fontSize;
                _fontSize = value;
                // During load mode newSize keeps its earlier value.
                if (!LoadMode) newSize = (_fontSize != oldFS);
                if (Parent != null)
                    LVGL.ChangeFontSize(widjetID, LVGL.FontSize2Lvgl(FontSize));
            }
        }

        [Category("Element"), ReadOnly(false), LDisplayName("pTextColor"), LDescription("pDescrTextColor"), DefaultValue(typeof(Color), "0xF8FCF8"), Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor)), TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color TextColor
        {
            get { return _textColor; }
            set {
                if (_textColor != value)
                {
                    // Transparent is kept as it is. Any other color goes through
                    // MainVar.Color_to_RGB565 and back, so the field holds the color as that
                    // conversion returns it.
                    if (value == Color.Transparent) _textColor = value;
                    else _textColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
                    if (Parent != null) LVGL.ChangeTextColor(this.widjetID, _textColor);
                }
            }
        }

        [Category("Element"), DefaultValue(typeof(Color), "0xF8FCF8"), Browsable(false), ReadOnly(false), LDisplayName("pTextColorPressed"), LDescription("pTextColorPressedDescr"), Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor)), TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color TextColorPressed
        {
            get { return _textColorPressed; }
            set {
                // Unlike TextColor, there is no equality check and no preview update. Within this
                // class the pressed colors are read only by WriteToStream and CopyFrom.
                if (value == Color.Transparent) _textColorPressed = value;
                else _textColorPressed = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
            }
        }


        
        [Category("Element"), DefaultValue(typeof(Color), "0x2094F0"), ReadOnly(false), LDescription("pDescrButtonColor"), LDisplayName("pButtonColor"), Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor)), TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color ButtonColor
        {
            get { return _buttonColor; }
            set {
                if (_buttonColor != value)
                {
                    // Same conversion as TextColor; the LVGL background is updated only on a real
                    // change with a parent.
                    if (value == Color.Transparent) _buttonColor = value;
                    else _buttonColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
                    if (Parent != null) LVGL.ChangeBgColor(widjetID, _buttonColor);
                }
            }
        }

        [Category("Element"), DefaultValue(typeof(Color), "0xF04030"), Browsable(false), ReadOnly(false), LDescription("pButtonColorPressedDescr"), LDisplayName("pButtonColorPressed"), Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor)), TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color ButtonColorPressed
        {
            get { return _buttonColorPressed; }
            set {
                // Same conversion as TextColorPressed, again without a preview update.
                if (value == Color.Transparent) _buttonColorPressed = value;
                else _buttonColorPressed = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
            }
        }

        [Category("Element"), LDisplayName("pButtonVirtualMode"), RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(true), LDescription("pButtonVirtualModeDescr")]
        public bool VirtualMode
        {
            get { return _virtualMode; }
            set
            {
                // A change redraws the whole preview through UpdateLVGLObject, which blanks or
                // restores the text, colors and shadow.
                if (_virtualMode != value) { _virtualMode = value; UpdateLVGLObject(); }
            }
        }

        private void SetReadOnly(String propName, eButtonType[] btnTypes)
        {
            // Skipped in the forms designer. The attribute comes from the type's property
            // descriptors, not this instance's, and its private isReadOnly field is set by
            // reflection via MainVar.AttributeField. If that field is not found, nothing changes.
            if (Program.IsInDesignMode()) return;
            PropertyDescriptor desriptor = TypeDescriptor.GetProperties(this.GetType())[propName];
            ReadOnlyAttribute attrib = desriptor.Attributes[typeof(ReadOnlyAttribute)] as ReadOnlyAttribute;
            if (attrib != null)
            {
                FieldInfo isreadonly = MainVar.AttributeField(attrib, "isReadOnly");
                if (isreadonly != null)
                    isreadonly.SetValue(attrib, !Array.Exists<eButtonType>(btnTypes, x => x == _buttonType));
            }
        }

        [Category("Element"), ReadOnly(false), LDisplayName("pMinValue"), LDescription("pMinValueDescr")]
        public short MinValue
        {
            get { return _min; }
            // Each range setter sends all three values through setRange, not just the one it
            // changed.
            set { _min = value; setRange(); }
        }

        [Category("Element"), ReadOnly(false),LDisplayName("pMaxValue"), LDescription("pMaxValueDescr")]
        public short MaxValue
        {
            get { return _max; }
            set { _max = value; setRange(); }
        }

        [Category("Element"), ReadOnly(false), LDisplayName("pStepSize"), LDescription("pStepSizeDescr"), Browsable(false)]
        public ushort StepSize
        {
            get { return _step; }
            set { _step = value; setRange(); }
        }

        /// <summary>
        /// Sends min, max and step together, and only once the element has a parent.
        /// </summary>
        private void setRange() { if (Parent != null) LVGL.SetRange(widjetID, MinValue, MaxValue, StepSize); }

        /// <summary>
        /// Overridden to give this class its own attributes, including a description key that
        /// differs from ViewElement's.
        /// </summary>
        [Category("Element"), ReadOnly(false), LDisplayName("pUserVarID"), LDescription("pUserVarIDDescr"), Editor(typeof(UserVarIDEditor), typeof(UITypeEditor)), TypeConverter(typeof(UserVarIDConverter))]
        public override eUserVarId UserVariableID { get; set; }

        public override bool WriteToStream(System.IO.StreamWriter f)
        {
            try
            {
                // Each record opens with a banner line and a $-prefixed name line, followed by one
                // key=value line per setting. Enums are written as numbers: ButtonType and
                // UserVariableID as UInt16, and FontSize as its point size.
                f.WriteLine("***** {0} *****", Name);
                f.WriteLine("${0}", Name);
                f.WriteLine("ButtonType=" + ((UInt16)ButtonType).ToString());
                f.WriteLine("MinValue=" + MinValue.ToString());
                f.WriteLine("MaxValue=" + MaxValue.ToString());
                f.WriteLine("StepSize=" + StepSize.ToString());
                f.WriteLine("UserVariableID=" + ((UInt16)UserVariableID).ToString());
                f.WriteLine("Width=" + Width.ToString());
                f.WriteLine("Height=" + Height.ToString());
                f.WriteLine("PositionX=" + PositionX.ToString());
                f.WriteLine("PositionY=" + PositionY.ToString());
                f.WriteLine("FontSize=" + ((int)FontSize).ToString());
                // Uses _text rather than Text, so a virtual button keeps its text in the file.
                f.WriteLine("Text=" + _text);
                f.WriteLine("TextPressed=" + TextPressed);
                // Transparent is written as 4 in place of a color; any other color is written as
                // the number MainVar.Color_to_RGB565 returns.
                if (TextColor == Color.Transparent) f.WriteLine("TextColor=4");
                else f.WriteLine("TextColor=" + MainVar.Color_to_RGB565(TextColor).ToString());
                if (TextColorPressed == Color.Transparent) f.WriteLine("TextColorPressed=4");
                else f.WriteLine("TextColorPressed=" + MainVar.Color_to_RGB565(TextColorPressed).ToString());
                if (ButtonColor == Color.Transparent) f.WriteLine("ButtonColor=4");
                else f.WriteLine("ButtonColor=" + MainVar.Color_to_RGB565(ButtonColor).ToString());
                if (ButtonColorPressed == Color.Transparent) f.WriteLine("ButtonColorPressed=4");
                else f.WriteLine("ButtonColorPressed=" + MainVar.Color_to_RGB565(ButtonColorPressed).ToString());
                // Booleans are written with bool.ToString, i.e. True or False.
                f.WriteLine("VirtualMode=" + VirtualMode.ToString());
                f.WriteLine("ToggleMode=" + ToggleMode.ToString());
                return true;
            }
            catch (Exception)
            {
                // Any exception while writing returns false instead of propagating, and lines
                // already written stay in the stream.
                return false;
            }
        }

        public override void CopyFrom(ViewElement fromEl, bool withName = false)
        {
            // A source that is not a ViewButton leaves this button unchanged.
            ViewButton el = fromEl as ViewButton;
            if (el == null) return;
            // Load mode holds back newSize, the SetChanged calls and the size updates to LVGL.
            // Setting it back to false at the end refreshes the preview once if the panel is
            // active.
            LoadMode = true;
            if (withName) Name = fromEl.Name;
            PositionX = el.PositionX; PositionY = el.PositionY;
            // ButtonType is copied before the range because its setter resets min and max; the
            // next line then restores the source's values.
            ButtonType = el.ButtonType;
            MaxValue = el.MaxValue; MinValue = el.MinValue; StepSize = el.StepSize;
            FontSize = el.FontSize;
            // Copies _text so a virtual source's text is not replaced by the empty string its
            // getter returns.
            Text = el._text; TextPressed = el.TextPressed;
            TextColor = el.TextColor; TextColorPressed = el.TextColorPressed;
            ButtonColor = el.ButtonColor; ButtonColorPressed = el.ButtonColorPressed;
            UserVariableID = el.UserVariableID;
            Width = el.Width; Height = el.Height;
            VirtualMode = el.VirtualMode;
            ToggleMode = el.ToggleMode;
            LoadMode = false;
        }

        /// <summary>
        /// These static values are read from MainVar once, when the class is initialized, so later
        /// changes to MainVar are not picked up.
        /// </summary>
        public static ushort WR_StartReg = MainVar.KeysStartReg;
        public static ushort WR_RegsCnt = MainVar.KeyRegsCnt;
    }
}

/*
 * Models a button-matrix widget for the designer. It keeps label text, font, six colors, padding,
 * gap and toggle behaviour in fields, mirrors them into an LVGL preview object when the element
 * has a parent, and writes them as key=value lines. UpdateReadOnly ties the toggle properties
 * together: it shows or hides them in the property grid and forces single-toggle off with Bit
 * output whenever toggle mode is off. The toggle setters and DoRefresh rerun it, while SetReadOnly
 * changes a ReadOnlyAttribute through reflection. CopyFrom copies another array under LoadMode in
 * an order that keeps those toggle rules from undoing copied values.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Drawing.Design;

using Utils;

namespace DownloadTool
{
    /// <summary>
    /// Button array element; every LVGL call here is guarded on Parent, so a detached instance only
    /// stores values.
    /// </summary>
    public class ViewButtonArray : ViewElement
    {
        /// <summary>
        /// Only the OnOff type lets ToggleMode be shown and edited; see UpdateReadOnly.
        /// </summary>
        private eButtonArrayType _buttonArrayType = eButtonArrayType.OnOff;

        /// <summary>
        /// Toggle mode starts on; the grid visibility of SingleToggleMode and both pressed colors
        /// follows this flag.
        /// </summary>
        private Boolean _toggleMode = true;

        private Boolean _singleToggleMode = false;

        /// <summary>
        /// Default label text, which ChangeText passes to LVGL unchanged.
        /// </summary>
        private String _text = "1,2,3,|,4,5";

        /// <summary>
        /// Set by FontSize when the size changes outside LoadMode, and visible to derived classes
        /// and the rest of the assembly. It is reassigned on every FontSize set, so setting the
        /// same size again clears it.
        /// </summary>
        protected internal bool newSize = false;

        private eFontSize _fontSize = eFontSize.F16;
        private Font _font = null;

        /// <summary>
        /// Defaults come from MainVar and skip the RGB565 rounding done in the setters.
        /// </summary>
        private Color _backColor = MainVar.DefWidgetBackgroundColor;
        private Color _textColor = MainVar.DefButtonTextColor;
        private Color _textColorPressed = MainVar.DefButtonTextColor;
        private Color _buttonColor = MainVar.DefButtonColor;
        private Color _buttonColorPressed = MainVar.DefButtonColorPressed;
        private Color _BorderColor = MainVar.DefWidgetBorderColor;
        /// <summary>
        /// The padding and gap defaults also skip the below-128 check that their setters apply.
        /// </summary>
        private short _BorderPadding = MainVar.DefButtonArrayBorderPadding;
        private short _gap = MainVar.DefButtonArrayGap;
        private eSingleButtonModeOutputType _singleToggleModeOutputType = eSingleButtonModeOutputType.Bit;

        private Int16 _min = 0;  

        /// <summary>
        /// New arrays start at 160 by 80 pixels.
        /// </summary>
        public ViewButtonArray()
        {
            wType = WidgetType.ButtonArray;
            Width = 160;
            Height = 80;
        }

        /// <summary>
        /// Resends text, font, text color, button color, background, size, padding, gap and border
        /// color; the two pressed colors are not sent here or by their setters.
        /// </summary>
        public override void UpdateLVGLObject()
        {
            if (Parent == null) return;

            LVGL.ChangeText(widjetID, ButtonArrayText);
            LVGL.ChangeFontSize(widjetID, LVGL.FontSize2Lvgl(FontSize));
            LVGL.ChangeTextColor(widjetID, TextColor);
            LVGL.ChangeButtonArrayColor(widjetID, ButtonColor);
            LVGL.ChangeBgColor(widjetID, BackColor);
            LVGL.ChangeObjectSize(widjetID, Width, Height);
            LVGL.ChangeObjectBorderPadding(widjetID, BorderPadding);
            LVGL.ChangeObjectGap(widjetID, Gap);
            LVGL.ChangeObjectBorderColor(widjetID, BorderColor, LVGL.lvgl_Object_Part.LV_PART_MAIN);
        }

        /// <summary>
        /// Visibility is computed from the current flags first, then a disabled toggle mode clears
        /// SingleToggleMode, whose setter calls back into this method. Example: with ToggleMode
        /// switched off while SingleToggleMode is true, the outer pass first shows the output type,
        /// then setting SingleToggleMode false runs a nested pass that hides it and resets it to
        /// Bit. When the outer pass resumes, it finds nothing left to change.
        /// </summary>
        protected override void UpdateReadOnly()
        {
            SetReadOnly("ToggleMode", _buttonArrayType != eButtonArrayType.OnOff);
            SetBrowsable("ToggleMode", _buttonArrayType == eButtonArrayType.OnOff);
            SetBrowsable("SingleToggleMode", _toggleMode);
            SetBrowsable("SingleToggleModeOutputType", SingleToggleMode);
            if (!ToggleMode)
            {
                SingleToggleMode = false;
                SingleToggleModeOutputType = eSingleButtonModeOutputType.Bit;
            }
            SetBrowsable("TextColorPressed", _toggleMode);
            SetBrowsable("ButtonColorPressed", _toggleMode);
        }

        /// <summary>
        /// Write-only trigger: assigning any value reruns UpdateReadOnly, and RefreshProperties.All
        /// makes the grid re-read every property.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public bool DoRefresh
        {
            set
            {
                UpdateReadOnly();
            }
        }

        [Category("Element"), ReadOnly(false), RefreshProperties(RefreshProperties.All)]
        [LDisplayName("pButtonArrayType")]
        [LDescription("pButtonArrayTypeDescr")]
        [TypeConverter(typeof(EnumTypeConverter))]
        public eButtonArrayType ButtonArrayType
        {
            get { return _buttonArrayType; }
            // Only stores the type; the read-only and visibility rules that depend on it wait for
            // the next UpdateReadOnly call, for example through DoRefresh or a toggle change.
            set
            {
                if (_buttonArrayType != value)
                {
                    _buttonArrayType = value;
                }
            }
        }

        [Category("Element")]
        [LDisplayName("pToggleMode")]
        [RefreshProperties(RefreshProperties.All), ReadOnly(true), Browsable(false)]
        [LDescription("pToggleModeDescr")]
        public Boolean ToggleMode
        {
            get { return _toggleMode; }
            // Repeated values are ignored; a real change re-evaluates the dependent visibility and
            // may reset SingleToggleMode and its output type.
            set
            {
                if (value == _toggleMode) return;
                _toggleMode = value;
                UpdateReadOnly();
            }
        }

        [Category("Element")]
        [LDisplayName("pSingleToggleMode")]
        [RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(false)]
        [LDescription("pSingleToggleModeDescr")]
        public Boolean SingleToggleMode
        {
            get { return _singleToggleMode; }
            // A change reruns UpdateReadOnly, so SingleToggleModeOutputType appears in or
            // disappears from the grid.
            set
            {
                if (value == _singleToggleMode) return;
                _singleToggleMode = value;
                UpdateReadOnly();
            }
        }

        [Category("Element")]
        [LDisplayName("pButtonArrayText")]
        [RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(true)]
        [LDescription("pButtonArrayTextDescr")]
        public String ButtonArrayText
        {
            get { return _text; }
            // Null is ignored and the old text kept; an empty string is accepted and sent.
            set
            {
                if (value != null)
                {
                    _text = value;
                    if (Parent != null) LVGL.ChangeText(widjetID, ButtonArrayText);
                }
            }
        }

        #region Modificar estilos de la barra

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pFontSize")]
        [LDescription("pDescrFontSize")]
        public eFontSize FontSize
        {
            get { return _fontSize; }
            // newSize becomes true only if the value differs from the old one and LoadMode is off;
            // during LoadMode the flag keeps its previous value. The preview gets the size mapped
            // through FontSize2Lvgl.
            set
            {
                eFontSize old = _fontSize;
                _fontSize = value;
                if (!LoadMode) newSize = _fontSize != old;
                if (Parent != null) LVGL.ChangeFontSize(widjetID, LVGL.FontSize2Lvgl(FontSize));
            }
        }

        [Category("Element"), ReadOnly(false), DefaultValue(typeof(Color), "0xF8FCF8")]
        [LDescription("pDescrWidgetBackColor")]
        [LDisplayName("pWidgetBackColor")]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color BackColor
        {
            get { return _backColor; }
            // Transparent is kept as is; any other color is rounded through RGB565 before it is
            // stored and previewed.
            set {
                // Se redondea el color
                if (value == Color.Transparent)
                    _backColor = value;
                else
                    _backColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
                if (Parent != null) LVGL.ChangeBgColor(widjetID, _backColor);
            }
        }

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pTextColor")]
        [LDescription("pDescrTextColor")]
        [DefaultValue(typeof(Color), "0xF8FCF8")]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color TextColor
        {
            get { return _textColor; }
            set
            {
                // Compares the raw incoming color before rounding, so a color that differs only
                // below RGB565 precision still passes and is rounded to the same stored value.
                if (_textColor != value)
                {
                    // Se redondea el color
                    if (value == Color.Transparent)
                        _textColor = value;
                    else
                        _textColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
                    if (Parent != null) LVGL.ChangeTextColor(widjetID, _textColor);
                }
            }
        }

        
        [Category("Element"), DefaultValue(typeof(Color), "0xF8FCF8"), Browsable(false), ReadOnly(false)]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(System.Drawing.Design.UITypeEditor))]
        [LDisplayName("pTextColorPressed")]
        [LDescription("pTextColorPressedDescr")]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color TextColorPressed
        {
            get { return _textColorPressed; }
            // Stored with RGB565 rounding only; nothing is sent to LVGL, so the value reaches just
            // the grid and WriteToStream.
            set {
                // Se redondea el color
                if (value == Color.Transparent)
                    _textColorPressed = value;
                else
                    _textColorPressed = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
            }
        }

        [Category("Element"), ReadOnly(false), DefaultValue(typeof(Color), "0x2094F0")]
        [LDescription("pDescrButtonColor")]
        [LDisplayName("pButtonColor")]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color ButtonColor
        {
            get { return _buttonColor; }
            set {
                // Same raw-value comparison as TextColor; the preview applies the color through
                // ChangeButtonArrayColor rather than a part-color call.
                if (_buttonColor != value)
                {
                    // Se redondea el color
                    if (value == Color.Transparent)
                        _buttonColor = value;
                    else
                        _buttonColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
                    if (Parent != null) LVGL.ChangeButtonArrayColor(widjetID, _buttonColor);
                }

            }
        }

        [Category("Element"), ReadOnly(false), DefaultValue(typeof(Color), "0xF04030"), Browsable(false)]
        [LDescription("pButtonColorPressedDescr")]
        [LDisplayName("pButtonColorPressed")]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color ButtonColorPressed
        {
            get { return _buttonColorPressed; }
            set {
                // Like TextColorPressed, this is stored rounded and is not sent to the preview.
                if (value == Color.Transparent)
                    _buttonColorPressed = value;
                else
                    // Se redondea el color
                    _buttonColorPressed = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
            }

        }


        [Category("Element"), ReadOnly(false), DefaultValue(typeof(Color), "0xE0E0E0")]
        [LDescription("pDescrWidgetBorderColor")]
        [LDisplayName("pWidgetBorderColor")]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color BorderColor
        {
            get { return _BorderColor; }
            // The border color is applied to the main part of the object.
            set
            {
                // Se redondea el color
                if (value == Color.Transparent)
                    _BorderColor = value;
                else
                    _BorderColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
                if (Parent != null) LVGL.ChangeObjectBorderColor(widjetID, _BorderColor, LVGL.lvgl_Object_Part.LV_PART_MAIN);
            }
        }

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pWidgetBorderPadding")]
        [LDescription("pDescrWidgetBorderPadding")]
        public Int16 BorderPadding
        {
            get { return _BorderPadding; }
            // Values of 128 or more are dropped silently and the old padding stays, while negative
            // values pass the check. Example: 200 is ignored, while 12 is stored and sent.
            set
            {
                if (value < 128)
                {
                    _BorderPadding = value;
                    if (Parent != null) LVGL.ChangeObjectBorderPadding(widjetID, _BorderPadding);
                }
            }
        }

        [Category("Element"), ReadOnly(false)]
        [LDisplayName("pButtonArrayGap")]
        [LDescription("pDescrButtonArrayGap")]
        public Int16 Gap
        {
            get { return _gap; }
            // Same below-128 rule as BorderPadding.
            set
            {
                if (value < 128)
                {
                    _gap = value;
                    if (Parent != null) LVGL.ChangeObjectGap(widjetID, _gap);
                }
            }
        }

        #endregion //Modificar estilos de la barra

        #region Lógica botón unitario

        [Category("Element")]
        [LDisplayName("pSingleToggleModeOutputType")]
        [RefreshProperties(RefreshProperties.All), ReadOnly(false), Browsable(false)]
        [LDescription("pSingleToggleModeOutputTypeDescr")]
        public eSingleButtonModeOutputType SingleToggleModeOutputType
        {
            get { return _singleToggleModeOutputType; }
            // Only stored here; UpdateReadOnly resets it to Bit whenever ToggleMode is off.
            set { if (_singleToggleModeOutputType != value)
                {
                    _singleToggleModeOutputType = value;
                }

            }
        }

#endregion //Lógica botón unitario

        /// <summary>
        /// Marks a property read-only unless the current type is in btnTypes; for example, btnTypes
        /// {OnOff} with type OnOff leaves it editable. The descriptor is looked up by type, so the
        /// attribute it changes belongs to the type's metadata rather than to this instance. In
        /// design mode it returns at once.
        /// </summary>
        private void SetReadOnly(String propName, eButtonArrayType[] btnTypes)
        {
            if (Program.IsInDesignMode()) return;
            System.ComponentModel.PropertyDescriptor pd = System.ComponentModel.TypeDescriptor.GetProperties(GetType())[propName];
            ReadOnlyAttribute attr = pd.Attributes[typeof(ReadOnlyAttribute)] as ReadOnlyAttribute;
            if (attr != null)
            {
                // ReadOnlyAttribute exposes no setter, so its isReadOnly field is located through
                // MainVar.AttributeField and written by reflection; if the field is not found, the
                // attribute stays as it is.
                System.Reflection.FieldInfo fld = MainVar.AttributeField(attr, "isReadOnly");
                if (fld != null)
                    fld.SetValue(attr, !Array.Exists(btnTypes, x => x == _buttonArrayType));
            }
        }

        #region Using IO
        [Category("Element")]
        [LDisplayName("pUserVarID")]
        [LDescription("pUserVarIDDescr")]
        [Editor(typeof(UserVarIDEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(UserVarIDConverter))]
        public override eUserVarId UserVariableID { get; set; }
        #endregion //Using IO

        #region Implementación Funciones interface IViewElement

        /// <summary>
        /// Writes a banner line and a $Name line, then key=value lines. ButtonType and FontSize go
        /// out as numbers, SingleToggleModeOutputType as its enum name, booleans as True or False,
        /// and each color as an RGB565 number with 4 standing for transparent. Any exception
        /// returns false, and the lines already written stay in the stream.
        /// </summary>
        public override bool WriteToStream(StreamWriter f)
        {
            try
            {
                f.WriteLine("***** {0} *****", Name);
                f.WriteLine("${0}", Name);
                f.WriteLine("ButtonType=" + ((ushort)ButtonArrayType).ToString());
                f.WriteLine("UserVariableID=" + ((ushort)UserVariableID).ToString());
                f.WriteLine("Width=" + this.Width.ToString());
                f.WriteLine("Height=" + this.Height.ToString());
                f.WriteLine("PositionX=" + this.PositionX.ToString());
                f.WriteLine("PositionY=" + this.PositionY.ToString());

                f.WriteLine("FontSize=" + ((int)FontSize).ToString());
                f.WriteLine("ButtonArrayText=" + ButtonArrayText);
                if (BackColor == Color.Transparent)
                    f.WriteLine("BackColor=4");
                else
                    f.WriteLine("BackColor=" + MainVar.Color_to_RGB565(BackColor).ToString());
                if (TextColor == Color.Transparent)
                    f.WriteLine("TextColor=4");
                else
                    f.WriteLine("TextColor=" + MainVar.Color_to_RGB565(TextColor).ToString());
                if (TextColorPressed == Color.Transparent)
                    f.WriteLine("TextColorPressed=4");
                else
                    f.WriteLine("TextColorPressed=" + MainVar.Color_to_RGB565(TextColorPressed).ToString());
                if (ButtonColor == Color.Transparent)
                    f.WriteLine("ButtonColor=4");
                else
                    f.WriteLine("ButtonColor=" + MainVar.Color_to_RGB565(ButtonColor).ToString());
                if (ButtonColorPressed == Color.Transparent)
                    f.WriteLine("ButtonColorPressed=4");
                else
                    f.WriteLine("ButtonColorPressed=" + MainVar.Color_to_RGB565(ButtonColorPressed).ToString());
                if (BorderColor == Color.Transparent)
                    f.WriteLine("BorderColor=4");
                else
                    f.WriteLine("BorderColor=" + MainVar.Color_to_RGB565(BorderColor).ToString());

                f.WriteLine("ToggleMode=" + ToggleMode.ToString());
                f.WriteLine("SingleToggleMode=" + SingleToggleMode.ToString());
                f.WriteLine("SingleToggleModeOutputType=" + SingleToggleModeOutputType.ToString());
                f.WriteLine("BorderPadding=" + BorderPadding.ToString());
                f.WriteLine("Gap=" + Gap.ToString());
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Sources that are not button arrays are ignored. LoadMode keeps FontSize from raising
        /// newSize during the copy.
        /// </summary>
        public override void CopyFrom(ViewElement fromEl, bool withName = false)
        {
            ViewButtonArray btnEl = fromEl as ViewButtonArray;
            if (btnEl == null) return;
            LoadMode = true;
            if (withName) Name = fromEl.Name;

            PositionX = btnEl.PositionX;
            PositionY = btnEl.PositionY;
            ButtonArrayType = btnEl.ButtonArrayType;
            FontSize = btnEl.FontSize;
            ButtonArrayText = btnEl.ButtonArrayText;

            BackColor = btnEl.BackColor;
            TextColor = btnEl.TextColor;
            TextColorPressed = btnEl.TextColorPressed;
            ButtonColor = btnEl.ButtonColor;
            ButtonColorPressed = btnEl.ButtonColorPressed;
            BorderColor = btnEl.BorderColor;
            UserVariableID = btnEl.UserVariableID;
            Width = btnEl.Width;
            Height = btnEl.Height;
            // ToggleMode is copied before SingleToggleMode and its output type, because switching
            // toggle mode off resets both; copying them afterwards lets the source's values stand.
            ToggleMode = btnEl.ToggleMode;
            SingleToggleMode = btnEl.SingleToggleMode;
            SingleToggleModeOutputType = btnEl.SingleToggleModeOutputType;
            BorderPadding = btnEl.BorderPadding;
            Gap = btnEl.Gap;

            LoadMode = false;
        }
        #endregion //Implementación interface IViewElement
    }
}

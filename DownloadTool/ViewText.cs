/*
 * Models one text label on a display panel at design time and keeps a matching LVGL object,
 * addressed by widjetID, in step with it. The shown string is never stored as such: getText builds
 * it on each read from TextType. Depending on the type, it uses fixed text, a panel text chosen
 * through the Predefined slots, a scaled and formatted user variable, the current time or date, or
 * a sensor reading. Setters that change the text call UpdateSize, which pushes font and text to
 * LVGL and, unless WidthWasChangedManually is set, re-measures the widget. LoadMode holds back
 * resizing while CopyFrom assigns fields in bulk. WriteToStream writes the settings as name=value
 * lines, and UpdateReadOnly shows or locks property-grid rows to match the type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Design;


namespace DownloadTool
{
    /// <summary>
    /// Defines the <see cref="ViewText" />
    /// </summary>
    [Serializable]
    public class ViewText : ViewElement
    {
    	/// <summary>
    	/// Static fields set once from MainVar when the type is initialized and shared by every
    	/// ViewText, so changing them affects all instances.
    	/// </summary>
    	public static ushort WR_StartReg = MainVar.TextsStartReg;
        public static ushort WR_RegsCnt = MainVar.TextRegsCnt;

        /// <summary>
        /// When true, UpdateSize still pushes text to LVGL but keeps the current Width and Height
        /// instead of measuring. Outside LoadMode, the setters for TextType, TextBefore,
        /// TextFormat, TextCustomFormat, TextAfter and a changed FontSize set it back to false, so
        /// any such edit overrides a manual width.
        /// </summary>
        public bool WidthWasChangedManually = false;
        
        /// <summary>
        /// Если true, вычислим новую ширину элемента
        /// </summary>
        protected internal bool newSize = false;

        /// <summary>
        /// Defaults for a new label: a signed 16-bit user variable value with divider d1 and format
        /// 0f. TextBefore and TextAfter start null, which string concatenation in getText treats as
        /// empty.
        /// </summary>
        private eTextType _textType = eTextType.UserVar_Value;
        private string _textBefore = null;
        private eUserVarFormatOptions _textFormat = eUserVarFormatOptions.USERVAR_FORMAT_0f;
        private string _textCustomFormat = "";
        private string _textAfter = null;
        private eUserVarDataFormat _dataFormat = eUserVarDataFormat.SIGNED_16;
        private eDivider _divider = eDivider.d1;
        /// <summary>
        /// Text colour starts at the program default and the background at Transparent; the setters
        /// pass any other colour through RGB565.
        /// </summary>
        private Color _textColor = MainVar.DefUITextColor;
        private Color _backColor = Color.Transparent;
        private Utils.eAlignment _alignment = Utils.eAlignment.Left;
        private ushort _active = 0;

        /// <summary>
        /// The font size enum is cast to byte when it is passed to LVGL.GetTextSize, and converted
        /// with LVGL.FontSize2Lvgl for the LVGL object.
        /// </summary>
        private Utils.eFontSize _fontSize = Utils.eFontSize.F16;
        private Font _font = null;

        /// <summary>
        /// The ten slots are used only for Indexed_Text. The user variable's value 0..9 picks a
        /// slot, and the slot's number picks a panel text counted from 0, so 0 means the panel's
        /// Text_1.
        /// </summary>
        private ushort _predefined_1 = 0;
        private ushort _predefined_2 = 0;
        private ushort _predefined_3 = 0;
        private ushort _predefined_4 = 0;
        private ushort _predefined_5 = 0;
        private ushort _predefined_6 = 0;
        private ushort _predefined_7 = 0;
        private ushort _predefined_8 = 0;
        private ushort _predefined_9 = 0;
        private ushort _predefined_10 = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewText"/> class.
        /// </summary>
        public ViewText()
        {
            // Marks the widget as a text widget and gives it a starting height of 15; UpdateSize
            // later replaces both sizes with measured ones.
            wType = Utils.WidgetType.Text;
            Height = 15;
        }

        /// <summary>
        /// Selected user variable; getText casts it to ushort to index MainVar.USER_VAR.
        /// </summary>
        private Utils.eUserVarId _eUserVarId = Utils.eUserVarId.UserVar_1_HR0;

        /// <summary>
        /// The UpdateLVGLObject
        /// </summary>
        public override void UpdateLVGLObject()
        {
            // A label not yet placed on a panel has nothing to update, the same guard the setters
            // use before their LVGL calls. Otherwise size, text, font, alignment and both colours
            // are all pushed again.
            if (this.Parent == null)
                return;

            LVGL.ChangeObjectSize(widjetID, Width, Height);
            LVGL.ChangeText(widjetID, Text);
            LVGL.ChangeFontSize(widjetID, LVGL.FontSize2Lvgl(FontSize));
            LVGL.ChangeTextAlignment(widjetID, LVGL.AlignTxt2Lvgl(_alignment));
            LVGL.ChangeTextColor(widjetID, TextColor);
            LVGL.ChangeBgColor(widjetID, BackTextColor);
        }

        /// <summary>
        /// Устанавливает текст
        /// </summary>
        [Category("Element")]
        [LDisplayName("pText")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(true)]
        public string Text
        {
            // The text is recomputed on every read. It is sent to LVGL only while newSize is set,
            // so ordinary reads cause no LVGL call.
            get
            {
                string _txt = getText();
                if (this.Parent != null && newSize)
                    LVGL.ChangeText(widjetID, _txt);
                return _txt;
            }

            set
            {
                // The value goes into base.Text, which getText returns only for Fixed_Text; for
                // other types the next read rebuilds the string and ignores what was stored.
                // UpdateSize then re-reads Text to measure it.
                base.Text = value;
                if (this.Parent != null)
                    LVGL.ChangeText(widjetID, value);
                UpdateSize();
            }
        }

        protected override void UpdateReadOnly()
        {
            // Only fixed text is edited by hand; every other type computes its string.
            base.SetReadOnly("Text", _textType != eTextType.Fixed_Text);

            bool editFormat = _textType == eTextType.UserVar_Value;
            SetBrowsable("TextFormat", editFormat);
            SetBrowsable("TextCustomFormat", editFormat);
            SetBrowsable("DataFormat", editFormat);
            SetBrowsable("Divider", editFormat);

            base.SetReadOnly("TextFormat", !editFormat);
            // The custom format row is editable only when the type is UserVar_Value and the format
            // is the custom-string option.
            base.SetReadOnly("TextCustomFormat", !editFormat || TextFormat != eUserVarFormatOptions.USERVAR_FORMAT_CUSTOM_FORMAT_STR);
            base.SetReadOnly("DataFormat", !editFormat);
            base.SetReadOnly("Divider", !editFormat);

            // The variable selector is shown only for the types whose text reads a user variable
            // through it here: Indexed, HR and UserVar_Value.
            SetBrowsable("UserVariableID", ((_textType == eTextType.Indexed_Text || _textType == eTextType.HR_Text) || _textType == eTextType.UserVar_Value));

            bool editFixedText = (_textType == eTextType.Fixed_Text);

            // Fixed text has no prefix or suffix, so both rows are hidden and locked for it.
            SetBrowsable("TextBefore", !editFixedText);
            SetBrowsable("TextAfter", !editFixedText);
            base.SetReadOnly("TextBefore", editFixedText);
            base.SetReadOnly("TextAfter", editFixedText);

            SetBrowsable("Active", ((_textType == eTextType.Indexed_Text || _textType == eTextType.HR_Text)) || _textType == eTextType.UserVar_Value);
            // Property names are built as "Predefined_" plus 1..10, so renaming those properties
            // would break these lookups without a compile error.
            if (_textType == eTextType.Indexed_Text)
            {
                for (int i = 1; i <= 10; i++)
                {
                    base.SetReadOnly("Predefined_" + i.ToString(), false);
                    SetBrowsable("Predefined_" + i.ToString(), true);
                }
            }
            else
            {
                for (int i = 1; i <= 10; i++)
                {
                    base.SetReadOnly("Predefined_" + i.ToString(), true);
                    SetBrowsable("Predefined_" + i.ToString(), false);
                }
            }
        }

        /// <summary>
        /// Задает доступность в зависимости от типа элемента
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="textType"> eTextType </param>
        private void SetReadOnly(string propName, eTextType[] textType)
        {
            // Overload that takes a list of types. It does nothing in design mode. Otherwise it
            // changes the isReadOnly field of the ReadOnlyAttribute taken from the type's property
            // descriptor, so the row is locked unless the current type is in textType. For
            // example, with the list {Fixed_Text} and type Time, Array.Exists is false and the row
            // becomes read-only.
            if (Program.IsInDesignMode()) return;
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(GetType())[propName];
            ReadOnlyAttribute attribute = descriptor.Attributes[typeof(ReadOnlyAttribute)] as ReadOnlyAttribute;
            if (attribute != null)
            {
                FieldInfo fieldToChange = MainVar.AttributeField(attribute, "isReadOnly");
                if (fieldToChange != null)
                    fieldToChange.SetValue(attribute, !Array.Exists(textType, x => x == _textType));
            }
        }

        /// <summary>
        /// Автоматически устанавливает значения полей textBefore textFormat и textAfter для типа элемента.
        /// </summary>
        [Category("Element")]
        [LDisplayName("pTextType")]
        [LDescription("pDescrTextType")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        public eTextType TextType
        {
            get
            {
                return _textType;

            }

            set
            {
                // The change is captured before assigning, so setting the same type again leaves
                // user-edited TextBefore and TextAfter untouched.
                bool textBAChanged = (_textType != value);
                _textType = value;

				// Outside LoadMode any type assignment asks for a new size and drops a manual
				// width, even if the type did not change.
				if (!LoadMode)
				{
					newSize = true;
					if (newSize)
						WidthWasChangedManually = false;
				}
				// Presets are applied only on a real change. Because they go through the
				// TextBefore and TextAfter setters, they can also trigger resizing.
				if (textBAChanged)
				{
					setTextBeforeAfter();
					UpdateSize();
				}

				// Reassigning Text writes the computed string into base.Text and to LVGL. For
				// example, switching to Fixed_Text with an empty base.Text stores the placeholder
				// "Text".
				if (!Program.IsInDesignMode())
				{
					UpdateReadOnly();
					Text = getText();
				}
            }


        }

        /// <summary>
        /// Устанавливает значения полей textBefore и textAfter для типа элемента.
        /// </summary>
        private void setTextBeforeAfter()
        {
            // Each case writes through the public setters, which only react when the string
            // differs. Types without their own case (user variable, indexed, HR, time, date) fall
            // to default and clear any existing prefix and suffix when the type changes.
            switch (_textType)
            {
                case eTextType.Fixed_Text:
                    TextBefore = TextAfter = "";
                    break;

                case eTextType.T_C:
                    TextBefore = "Tist=";
                    TextAfter = "°C";
                    break;

                case eTextType.T_F:
                    TextBefore = "Tist=";
                    TextAfter = "°F";
                    break;

                case eTextType.RH:
                    TextBefore = "RHist=";
                    TextAfter = "%";
                    break;

                case eTextType.AH:
                    TextBefore = "AHist=";
                    TextAfter = "g/m³";
                    break;

                case eTextType.Dewpoint_C:
                    TextBefore = "Dewpoint=";
                    TextAfter = "°C TP";
                    break;

                case eTextType.Dewpoint_F:
                    TextBefore = "Dewpoint=";
                    TextAfter = "°F TP";
                    break;

                case eTextType.CO2:
                    TextBefore = "CO2=";
                    TextAfter = "ppm";
                    break;

                default:
                    TextBefore = TextAfter = "";
                    break;
            }
        }

        /// <summary>
        /// Uses reflection to overwrite the private description field of the TextType property's
        /// DescriptionAttribute with the enum description of the current type. The lookup goes
        /// through this instance's descriptors. If no such attribute or field is found nothing
        /// happens, and any exception is swallowed.
        /// </summary>
        public void SetTypeDescription()
        {
            try
            {
                PropertyDescriptor descriptor = TypeDescriptor.GetProperties(this)["TextType"];
                DescriptionAttribute attribute = descriptor.Attributes[typeof(DescriptionAttribute)] as DescriptionAttribute;
                if (attribute != null)
                {
                    FieldInfo fieldToChange = attribute.GetType().GetField("description", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (fieldToChange != null)
                    {
                        string newValue = MainVar.GetEnumDescription(_textType);
                        fieldToChange.SetValue(attribute, newValue);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Текст перед значением. Если не задано, то
        /// вычисляется из типа текста (eTextType).
        /// </summary>
        [Category("Element")]
        [ReadOnly(true)]
        [Browsable(false)]
        [LDisplayName("pTextBefore")]
        [LDescription("pDescrTextBefore")]
        public string TextBefore
        {
            get
            {
                return _textBefore;
            }

            set
            {
                // Assigning the same string does nothing, so reloading a value does not reset a
                // manual width.
                if (_textBefore != value)
                {
                    _textBefore = value;
                    if (!LoadMode)
                        WidthWasChangedManually = false;
                    UpdateSize();
                }
            }
        }


        /// <summary>
        /// Формат вывода значения.
        /// </summary>
        [Category("Element")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(false)]
        [LDisplayName("pTextFormat")]
        [LDescription("pDescrTextFormat")]
        public eUserVarFormatOptions TextFormat
        {
            get
            {
                return _textFormat;

            }

            set
            {
                if (_textFormat != value)
                {
                    _textFormat = value;
                    // The custom-format row is locked or unlocked right away, without waiting for
                    // a full UpdateReadOnly.
                    base.SetReadOnly("TextCustomFormat", _textFormat != eUserVarFormatOptions.USERVAR_FORMAT_CUSTOM_FORMAT_STR);

                    if (!LoadMode)
                        WidthWasChangedManually = false;
                    UpdateSize();

                }
            }
        }


        /// <summary>
        /// Пользовательский формат вывода значения.
        /// </summary>
        [Category("Element")]
        [ReadOnly(true)]
        [Browsable(false)]
        [LDisplayName("pTextCustomFormat")]
        [LDescription("pDescrTextCustomFormat")]
        public string TextCustomFormat
        {
            get
            {
                return _textCustomFormat;
            }

            set
            {
                // Only a real change resizes. The custom string is used by getText only when
                // TextFormat is the custom option.
                if (_textCustomFormat != value)
                {
                    _textCustomFormat = value;
                    if (!LoadMode)
                        WidthWasChangedManually = false;
                    UpdateSize();
                }
            }
        }

        /// <summary>
        /// Текст после значения. Если не задано, то
        /// вычисляется из типа текста (eTextType).
        /// </summary>
        [Category("Element")]
        [ReadOnly(true)]
        [Browsable(false)]
        [LDisplayName("pTextAfter")]
        [LDescription("pDescrTextAfter")]
        public string TextAfter
        {
            get
            {
                return _textAfter;
            }

            set
            {
                // Same change check as TextBefore; the suffix is appended after the value in
                // getText.
                if (_textAfter != value)
                {
                    _textAfter = value;
                    if (!LoadMode)
                        WidthWasChangedManually = false;
                    UpdateSize();
                }
            }
        }

        /// <summary>
        /// Свойство DataFormat
        /// </summary>
        [Category("Element")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [ReadOnly(true)]
        [Browsable(false)]
        [LDisplayName("pTextDataFormat")]
        [LDescription("pDescrTextDataFormat")]
        public eUserVarDataFormat DataFormat
        {
            get
            {
                return _dataFormat;
            }
            // No resize or LVGL push here; the new format is used the next time getText runs.
            set
            {
                _dataFormat = value;
            }
        }

        /// <summary>
        /// Свойство Divider
        /// </summary>
        [Category("Element")]
        [ReadOnly(true)]
        [Browsable(false)]
        [LDisplayName("pDivider")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [LDescription("pDescrDivider")]
        public eDivider Divider
        {
            get
            {
                return _divider;
            }

            set
            {
                // Text is reassigned so that base.Text and LVGL get the value rescaled by the new
                // divider. In LoadMode newSize is left as it was, so whether UpdateSize runs
                // depends on its earlier state.
                if (value != _divider)
                {
                    _divider = value;
                    if (!LoadMode)
                        newSize = true;
                    Text = getText();
                    if (newSize)
                        UpdateSize();
                }
            }
        }


        /// <summary>
        /// Цвет текста
        /// </summary>
        [Category("Element")]
        [DefaultValue(typeof(Color), "0x000000")]
        [ReadOnly(false)]
        [LDescription("pDescrTextColor")]
        [LDisplayName("pTextColor")]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color TextColor
        {
            get
            {
                return _textColor;
            }

            set
            {
                // Non-transparent colours are reduced to RGB565 and expanded again, so the stored
                // colour is the 16-bit form later written by WriteToStream. Transparent is kept as
                // is, and WriteToStream writes it as a separate value.
                if(value == Color.Transparent)
                    _textColor = value;
                else
                    _textColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
                if (this.Parent != null)
                    LVGL.ChangeTextColor(widjetID, _textColor);
            }
        }

        /// <summary>
        /// Цвет фона
        /// </summary>
        [Category("Element")]
        [DefaultValue(typeof(Color), "Transparent")]
        [ReadOnly(false)]
        [LDescription("pDescrBgColor")]
        [LDisplayName("pBgColor")]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor))]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color BackTextColor
        {
            get
            {
                return _backColor;
            }

            set
            {
                // Same RGB565 round trip as TextColor, with Transparent kept unchanged.
                if (value == Color.Transparent)
                    _backColor = value; 
                else
                    _backColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
                if (this.Parent != null)
                    LVGL.ChangeBgColor(widjetID, _backColor);
            }
        }

        /// <summary>
        /// Свойство Alignment
        /// </summary>
        [Category("Element")]
        [ReadOnly(false)]
        [LDescription("pDescrTextAl")]
        [LDisplayName("pAlignment")]
        public Utils.eAlignment Alignment
        {
            get
            {
                return _alignment;
            }
            set
            {
                // Alignment does not change the measured text size, so no resize is done, only the
                // LVGL update.
                _alignment = value;
                if (this.Parent != null)
                    LVGL.ChangeTextAlignment(widjetID, LVGL.AlignTxt2Lvgl(_alignment));
            }
        }

        /// <summary>
        /// Свойство Active
        /// </summary>
        [Category("Element")]
        [LDescription("pDescrActive")]
        [ReadOnly(false)]
        [Browsable(true)]
        [LDisplayName("pActive")]
        public ushort Active
        {
            get
            {
                return _active;
            }

            set
            {
                // Stored and the control repainted; getText does not use it.
                _active = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Размер шрифта
        /// </summary>
        [Category("Element")]
        [ReadOnly(false)]
        [LDisplayName("pFontSize")]
        [LDescription("pDescrFontSize")]
        public Utils.eFontSize FontSize
        {
            get
            {
                return _fontSize;
            }

            set
            {
                Utils.eFontSize oldFontSize = _fontSize;
                _fontSize = value;
				if (!LoadMode)
				{
					// In LoadMode newSize keeps its previous value. Otherwise it is true only when
					// the size really differs. UpdateSize runs in both cases and returns early by
					// itself under LoadMode.
					newSize = (_fontSize != oldFontSize);
					if (newSize)
						WidthWasChangedManually = false;
				}
                UpdateSize();
            }
        }

        [Category("Element")]
        [ReadOnly(true)]
        [Editor(typeof(FixedTextComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pIndexedText", " 1")]
        [RefreshProperties(RefreshProperties.All)]
        [LDescription("pIndexedText1")]
        [Browsable(false)]
        public ushort Predefined_1
        {
            get { return _predefined_1; }
            set
            {
                // No change check here: every assignment, even of the same value, flags a resize
                // outside LoadMode. UpdateSize is skipped in design mode.
                // Predefined_2..Predefined_10 follow the same pattern.
                _predefined_1 = value;
                if (!LoadMode)
                    newSize = true;
                if (!Program.IsInDesignMode())
                    UpdateSize();
            }
        }

        [Category("Element")]
        [ReadOnly(true)]
        [Editor(typeof(FixedTextComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pIndexedText", " 2")]
        [RefreshProperties(RefreshProperties.All)]
        [LDescription("pIndexedText2")]
        [Browsable(false)]
        public ushort Predefined_2
        {
            get { return _predefined_2; }
            set
            {
                // Slot used when the user variable equals 1.
                _predefined_2 = value;
                if (!LoadMode)
                    newSize = true;
                if (!Program.IsInDesignMode())
                    UpdateSize();
            }
        }

        [Category("Element")]
        [ReadOnly(true)]
        [Editor(typeof(FixedTextComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pIndexedText", " 3")]
        [RefreshProperties(RefreshProperties.All)]
        [LDescription("pIndexedText3")]
        [Browsable(false)]
        public ushort Predefined_3
        {
            get { return _predefined_3; }
            set
            {
                _predefined_3 = value;
                if (!LoadMode)
                    newSize = true;
                if (!Program.IsInDesignMode())
                    UpdateSize();
            }
        }

        [Category("Element")]
        [ReadOnly(true)]
        [Editor(typeof(FixedTextComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pIndexedText", " 4")]
        [RefreshProperties(RefreshProperties.All)]
        [LDescription("pIndexedText4")]
        [Browsable(false)]
        public ushort Predefined_4
        {
            get { return _predefined_4; }
            set
            {
                _predefined_4 = value;
                if (!LoadMode)
                    newSize = true;
                if (!Program.IsInDesignMode())
                    UpdateSize();
            }
        }

        [Category("Element")]
        [ReadOnly(true)]
        [Editor(typeof(FixedTextComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pIndexedText", " 5")]
        [RefreshProperties(RefreshProperties.All)]
        [LDescription("pIndexedText5")]
        [Browsable(false)]
        public ushort Predefined_5
        {
            get { return _predefined_5; }
            set
            {
                _predefined_5 = value;
                if (!LoadMode)
                    newSize = true;
                if (!Program.IsInDesignMode())
                    UpdateSize();
            }
        }

        [Category("Element")]
        [ReadOnly(true)]
        [Editor(typeof(FixedTextComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pIndexedText", " 6")]
        [RefreshProperties(RefreshProperties.All)]
        [LDescription("pIndexedText6")]
        [Browsable(false)]
        public ushort Predefined_6
        {
            get { return _predefined_6; }
            set
            {
                _predefined_6 = value;
                if (!LoadMode)
                    newSize = true;
                if (!Program.IsInDesignMode())
                    UpdateSize();
            }
        }

        [Category("Element")]
        [ReadOnly(true)]
        [Editor(typeof(FixedTextComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pIndexedText", " 7")]
        [RefreshProperties(RefreshProperties.All)]
        [LDescription("pIndexedText7")]
        [Browsable(false)]
        public ushort Predefined_7
        {
            get { return _predefined_7; }
            set
            {
                _predefined_7 = value;
                if (!LoadMode)
                    newSize = true;
                if (!Program.IsInDesignMode())
                    UpdateSize();
            }
        }

        [Category("Element")]
        [ReadOnly(true)]
        [Editor(typeof(FixedTextComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pIndexedText", " 8")]
        [RefreshProperties(RefreshProperties.All)]
        [LDescription("pIndexedText8")]
        [Browsable(false)]
        public ushort Predefined_8
        {
            get { return _predefined_8; }
            set
            {
                _predefined_8 = value;
                if (!LoadMode)
                    newSize = true;
                if (!Program.IsInDesignMode())
                    UpdateSize();
            }
        }

        [Category("Element")]
        [ReadOnly(true)]
        [Editor(typeof(FixedTextComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pIndexedText", " 9")]
        [RefreshProperties(RefreshProperties.All)]
        [LDescription("pIndexedText9")]
        [Browsable(false)]
        public ushort Predefined_9
        {
            get { return _predefined_9; }
            set
            {
                _predefined_9 = value;
                if (!LoadMode)
                    newSize = true;
                if (!Program.IsInDesignMode())
                    UpdateSize();
            }
        }

        [Category("Element")]
        [ReadOnly(true)]
        [Editor(typeof(FixedTextComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pIndexedText", " 10")]
        [RefreshProperties(RefreshProperties.All)]
        [LDescription("pIndexedText10")]
        [Browsable(false)]
        public ushort Predefined_10
        {
            get { return _predefined_10; }
            set
            {
                // Slot used when the user variable equals 9; the last slot getText consults.
                _predefined_10 = value;
                if (!LoadMode)
                    newSize = true;
                if (!Program.IsInDesignMode())
                    UpdateSize();
            }
        }

        /// <summary>
        /// getPredefinedText
        /// </summary>
        /// <param name="idx"> int </param>
        /// <returns> string </returns>
        private string getPredefinedText(int idx)
        {
            // Turns a 0-based index into the parent panel's Text_(idx+1); for example idx 4
            // returns Text_5. It returns an empty string when the parent is not a DisplayPanel,
            // when idx is outside 0..99, or when reading the panel throws.
            string ret = "";
            try
            {
                DisplayPanel pan = this.Parent as DisplayPanel;
                if (pan == null) return ret;
                switch (idx)
                {
                    case 0: return pan.Text_1; 
                    case 1: return pan.Text_2; 
                    case 2: return pan.Text_3; 
                    case 3: return pan.Text_4; 
                    case 4: return pan.Text_5; 
                    case 5: return pan.Text_6; 
                    case 6: return pan.Text_7; 
                    case 7: return pan.Text_8; 
                    case 8: return pan.Text_9; 
                    case 9: return pan.Text_10; 
                    case 10: return pan.Text_11; 
                    case 11: return pan.Text_12; 
                    case 12: return pan.Text_13; 
                    case 13: return pan.Text_14; 
                    case 14: return pan.Text_15; 
                    case 15: return pan.Text_16; 
                    case 16: return pan.Text_17; 
                    case 17: return pan.Text_18; 
                    case 18: return pan.Text_19; 
                    case 19: return pan.Text_20; 
                    case 20: return pan.Text_21; 
                    case 21: return pan.Text_22; 
                    case 22: return pan.Text_23; 
                    case 23: return pan.Text_24; 
                    case 24: return pan.Text_25; 
                    case 25: return pan.Text_26; 
                    case 26: return pan.Text_27; 
                    case 27: return pan.Text_28; 
                    case 28: return pan.Text_29; 
                    case 29: return pan.Text_30; 
                    case 30: return pan.Text_31; 
                    case 31: return pan.Text_32; 
                    case 32: return pan.Text_33; 
                    case 33: return pan.Text_34; 
                    case 34: return pan.Text_35; 
                    case 35: return pan.Text_36; 
                    case 36: return pan.Text_37; 
                    case 37: return pan.Text_38; 
                    case 38: return pan.Text_39; 
                    case 39: return pan.Text_40; 
                    case 40: return pan.Text_41; 
                    case 41: return pan.Text_42; 
                    case 42: return pan.Text_43; 
                    case 43: return pan.Text_44; 
                    case 44: return pan.Text_45; 
                    case 45: return pan.Text_46; 
                    case 46: return pan.Text_47; 
                    case 47: return pan.Text_48; 
                    case 48: return pan.Text_49; 
                    case 49: return pan.Text_50; 
                    case 50: return pan.Text_51; 
                    case 51: return pan.Text_52; 
                    case 52: return pan.Text_53; 
                    case 53: return pan.Text_54; 
                    case 54: return pan.Text_55; 
                    case 55: return pan.Text_56; 
                    case 56: return pan.Text_57; 
                    case 57: return pan.Text_58; 
                    case 58: return pan.Text_59; 
                    case 59: return pan.Text_60; 
                    case 60: return pan.Text_61; 
                    case 61: return pan.Text_62; 
                    case 62: return pan.Text_63; 
                    case 63: return pan.Text_64; 
                    case 64: return pan.Text_65; 
                    case 65: return pan.Text_66; 
                    case 66: return pan.Text_67; 
                    case 67: return pan.Text_68; 
                    case 68: return pan.Text_69; 
                    case 69: return pan.Text_70; 
                    case 70: return pan.Text_71; 
                    case 71: return pan.Text_72; 
                    case 72: return pan.Text_73; 
                    case 73: return pan.Text_74; 
                    case 74: return pan.Text_75; 
                    case 75: return pan.Text_76; 
                    case 76: return pan.Text_77; 
                    case 77: return pan.Text_78; 
                    case 78: return pan.Text_79; 
                    case 79: return pan.Text_80; 
                    case 80: return pan.Text_81; 
                    case 81: return pan.Text_82; 
                    case 82: return pan.Text_83; 
                    case 83: return pan.Text_84; 
                    case 84: return pan.Text_85; 
                    case 85: return pan.Text_86; 
                    case 86: return pan.Text_87; 
                    case 87: return pan.Text_88; 
                    case 88: return pan.Text_89;
                    case 89: return pan.Text_90;
                    case 90: return pan.Text_91;
                    case 91: return pan.Text_92;
                    case 92: return pan.Text_93;
                    case 93: return pan.Text_94;
                    case 94: return pan.Text_95;
                    case 95: return pan.Text_96;
                    case 96: return pan.Text_97;
                    case 97: return pan.Text_98;
                    case 98: return pan.Text_99;
                    case 99: return pan.Text_100;

                    default: return ret;
                }
            }
            catch { }
            return ret;
        } 
        
        /// <summary>
        /// Устанавливает текст
        /// </summary>
        /// <returns> string </returns>
        private string getText()
        {
            // Builds the label text from the current type. Any exception inside the switch is
            // caught, and whatever txt held is returned, usually an empty string. Types without a
            // case also give an empty string.
            string txt = "";
            try
            {
                switch (_textType)
                {
                    case eTextType.Fixed_Text:
                        // An empty fixed text falls back to the word "Text" so the label still has
                        // something to show and measure.
                        if (base.Text == "")
                            txt = String.Format("Text");
                        else
                            txt = base.Text;
                        break;

                    case eTextType.Indexed_Text:
                        // The user variable's value selects a slot. For example, a value of 3
                        // picks Predefined_4, and if that holds 7 the shown text is the panel's
                        // Text_8. Values outside 0..9 keep textIdx 0 and so show Text_1.
                        int valueIndex = MainVar.USER_VAR[(ushort)UserVariableID];
                        int textIdx = 0;
                        if (valueIndex == 0)
                            textIdx = Predefined_1;
                        else if (valueIndex == 1)
                            textIdx = Predefined_2;
                        else if (valueIndex == 2)
                            textIdx = Predefined_3;
                        else if (valueIndex == 3)
                            textIdx = Predefined_4;
                        else if (valueIndex == 4)
                            textIdx = Predefined_5;
                        else if (valueIndex == 5)
                            textIdx = Predefined_6;
                        else if (valueIndex == 6)
                            textIdx = Predefined_7;
                        else if (valueIndex == 7)
                            textIdx = Predefined_8;
                        else if (valueIndex == 8)
                            textIdx = Predefined_9;
                        else if (valueIndex == 9)
                            textIdx = Predefined_10;

                        txt = TextBefore + getPredefinedText(textIdx) + TextAfter;
                        break;

                    // HR_Text shows a literal placeholder between prefix and suffix.
                    case eTextType.HR_Text:
                        txt = String.Format("{0}{1}{2}",
                            TextBefore, "HR Text",
                            TextAfter);
                        break;

                    case eTextType.UserVar_Value:
                        // SIGNED_16 converts the raw value to Int16. UNSIGNED_16 reinterprets the
                        // 16 bits as unsigned, so -1 is shown as 65535. Any other data format
                        // leaves the value unchanged.
                        object val = MainVar.USER_VAR[(ushort)UserVariableID];
                        if (DataFormat == eUserVarDataFormat.SIGNED_16)
                            val = Convert.ToInt16(val);
                        else
                        if (DataFormat == eUserVarDataFormat.UNSIGNED_16)
                            val = unchecked((UInt16)(Int16)val);

                        string tx = "";
                        // The divisor is the numeric value of the Divider enum. For example, a raw
                        // value of 215 with a divider whose value is 10 gives 21.5.
                        float scaledValue = Convert.ToSingle(val) / (int)Divider;
                        // The custom format goes to LVGL.CustomFormat; an empty custom string
                        // falls back to the default float text. Format values 0 and 1 also use the
                        // default text, which follows the current culture. Higher values n use
                        // "F(n-2)", so n = 4 turns 21.5 into "21.50".
                        if (TextFormat == eUserVarFormatOptions.USERVAR_FORMAT_CUSTOM_FORMAT_STR)
                        {
                            if(!string.IsNullOrEmpty(TextCustomFormat))
                                tx = LVGL.CustomFormat(TextCustomFormat, scaledValue);
                            else
                                tx = scaledValue.ToString();
                        }
                        else if ((int)TextFormat < 2)
                            tx = scaledValue.ToString();
                        else
                            tx = scaledValue.ToString(String.Format("F{0}", (int)TextFormat - 2));

                        txt = TextBefore + tx + TextAfter;
                        break;

                    // The time is the local time when the text is computed; nothing here refreshes
                    // it later.
                    case eTextType.Time:
                        txt = String.Format("{0}{1}{2}",
                            TextBefore, DateTime.Now.ToString("HH:mm"),
                            TextAfter);
                        break;

                    // The invariant culture keeps '/' as the date separator whatever the machine's
                    // regional settings are.
                    case eTextType.Date:
                        txt = String.Format("{0}{1}{2}",
                            TextBefore, DateTime.Today.ToString("dd/MM/yy", CultureInfo.InvariantCulture),
                            TextAfter);
                        break;

                    // In emulate mode the variable is divided by 10 and shown with one decimal, so
                    // 218 becomes "21.8". Otherwise a fixed sample value is shown between prefix
                    // and suffix. The other sensor types below follow the same pattern.
                    case eTextType.T_C:
                        if (MainForm.MainF.emulateMode)
                            txt = TextBefore + ((double)MainVar.USER_VAR[(ushort)UserVariableID]/10).ToString("F1") + TextAfter;
                        else
                            txt = TextBefore + "21.8" + TextAfter;
                        break;

                    case eTextType.T_F:
                        if (MainForm.MainF.emulateMode)
                            txt = TextBefore + ((double)MainVar.USER_VAR[(ushort)UserVariableID]/10).ToString("F1") + TextAfter;
                        else
                            txt = TextBefore + "48.2" + TextAfter;
                        break;
                    case eTextType.RH:
                        if (MainForm.MainF.emulateMode)
                            txt = TextBefore + ((double)MainVar.USER_VAR[(ushort)UserVariableID]/10).ToString("F1") + TextAfter;
                        else
                            txt = TextBefore + "57" + TextAfter;
                        break;
                    case eTextType.AH:
                        if (MainForm.MainF.emulateMode)
                            txt = TextBefore + ((double)MainVar.USER_VAR[(ushort)UserVariableID]/10).ToString("F1") + TextAfter;
                        else
                            txt = TextBefore + "18.5" + TextAfter;
                        break;
                    case eTextType.Dewpoint_C:
                        if (MainForm.MainF.emulateMode)
                            txt = TextBefore + ((double)MainVar.USER_VAR[(ushort)UserVariableID]/10).ToString("F1") + TextAfter;
                        else
                            txt = TextBefore + "15.1" + TextAfter;
                        break;
                    case eTextType.Dewpoint_F:
                        if (MainForm.MainF.emulateMode)
                            txt = TextBefore + ((double)MainVar.USER_VAR[(ushort)UserVariableID]/10).ToString("F1") + TextAfter;
                        else
                            txt = TextBefore + "75.2" + TextAfter;
                        break;
                    case eTextType.CO2:
                        // CO2 uses the same divide-by-10, one-decimal rule in emulate mode as the
                        // temperature and humidity types.
                        if (MainForm.MainF.emulateMode)
                            txt = TextBefore + ((double)MainVar.USER_VAR[(ushort)UserVariableID]/10).ToString("F1") + TextAfter;
                        else
                            txt = TextBefore + "10500" + TextAfter;
                        break;
                }
            }
            catch { }
            return txt;
        }

        /// <summary>
        /// Пересчитывает размер элемента 
        /// </summary>
        public void UpdateSize()
        {
            // Nothing is sent or measured for an unplaced label or during LoadMode. Text is read
            // first so the string is current, and font and text go to LVGL before any size is
            // taken.
            if (this.Parent == null) return;
            if (LoadMode) return;
            
            string _text = Text;
            LVGL.ChangeFontSize(widjetID, LVGL.FontSize2Lvgl(FontSize));
            LVGL.ChangeText(widjetID, _text);
            
            if (!WidthWasChangedManually)
            {
                short width = 0, height = 0;
                // The two arrays are paired by index and must keep the same length. Each listed
                // character is replaced by the character at the same position before measuring,
                // for example 'ä' with 'a' and '°' with '*'. The size is therefore taken from
                // these ASCII characters, not the originals.
                char[] replacedChars = new[] {
                    'µ','±','²','³','Ä','Ö','Ü','ä','ö','ü','ẞ','ß','⌀','°'
                };
                char[] replacementChars = new[] {
                    'P','+','*','*','A','O','U','a','o','u','B','B','S','*'
                };
                for (int i = 0; i < replacedChars.Length; i++)
                    _text = _text.Replace(replacedChars[i], replacementChars[i]);

                // GetTextSize fills height and width by reference. If either comes back as zero or
                // less, the current size is kept.
                LVGL.GetTextSize(_text, (byte)_fontSize, ref height, ref width);
                if (height > 0 && width > 0)
                {
                    // Measured size plus padding: 60 by 16 from GetTextSize gives Width 64 and
                    // Height 18.
                    Height = height + 2;
                    Width = width + 4;
                }
            }
        }

        /// <summary>
        /// Производит перерисовку
        /// </summary>
        /// <param name="pe">Параметры отрисовки <see cref="PaintEventArgs"/></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // No drawing of its own; painting is left entirely to the base element.
            base.OnPaint(pe);
        }

        /// <summary>
        /// Writes a header line, then "$" with the name, then one name=value line per setting.
        /// Enums are written as their numbers, and strings sit between single quotes. It returns
        /// false on any exception, and lines already written stay in the stream.
        /// </summary>
        public override bool WriteToStream(StreamWriter f)
        {
            try
            {
                // Внимание! Все параметры записываются в INT - ушорт

                f.WriteLine("***** {0} *****", this.Name);
                f.WriteLine("${0}",             this.Name);
                f.WriteLine("TextType="     + ((ushort)TextType).ToString());
                f.WriteLine("FontSize="     + ((int)FontSize).ToString());
                f.WriteLine("Height="       + Height.ToString());
                f.WriteLine("Width="        + Width.ToString());
                f.WriteLine("PositionX="    + PositionX.ToString());
                f.WriteLine("PositionY="    + PositionY.ToString());
                f.WriteLine("Alignment="    + ((ushort)Alignment).ToString());

                // Transparent is written as 4; any other colour is written as its RGB565 number.
                if (TextColor == Color.Transparent)
                    f.WriteLine("TextColor=4");
                else
                    f.WriteLine("TextColor=" + MainVar.Color_to_RGB565(TextColor).ToString());

                if (BackTextColor == Color.Transparent)
                    f.WriteLine("BackTextColor=4");
                else
                    f.WriteLine("BackTextColor=" + MainVar.Color_to_RGB565(BackTextColor).ToString());

                f.WriteLine("TextBefore='"  + TextBefore + "'");
                f.WriteLine("TextFormat="   + ((ushort)TextFormat).ToString());
                f.WriteLine("TextCustomFormat='" + TextCustomFormat + "'");
                f.WriteLine("TextAfter='"   + TextAfter + "'");
                f.WriteLine("DataFormat="   + ((ushort)DataFormat).ToString());
                f.WriteLine("Divider="      + ((ushort)Divider).ToString());
                f.WriteLine("Active="       + Active.ToString());
                f.WriteLine("UserVariableID=" + ((ushort)UserVariableID).ToString());
                // The text itself is saved only for Fixed_Text, since other types rebuild it from
                // the settings above.
                if(TextType == eTextType.Fixed_Text)
                    f.WriteLine("Text="         + Text);
                f.WriteLine("Predefined_1="   + Predefined_1.ToString());
                f.WriteLine("Predefined_2="   + Predefined_2.ToString());
                f.WriteLine("Predefined_3="   + Predefined_3.ToString());
                f.WriteLine("Predefined_4="   + Predefined_4.ToString());
                f.WriteLine("Predefined_5="   + Predefined_5.ToString());
                f.WriteLine("Predefined_6="   + Predefined_6.ToString());
                f.WriteLine("Predefined_7="   + Predefined_7.ToString());
                f.WriteLine("Predefined_8="   + Predefined_8.ToString());
                f.WriteLine("Predefined_9="   + Predefined_9.ToString());
                f.WriteLine("Predefined_10=" + Predefined_10.ToString());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing unless the source is a ViewText. LoadMode is set so the setters do not
        /// resize or drop a manual width. TextType and the colour and alignment setters still
        /// update the property grid and the LVGL object.
        /// </summary>
        public override void CopyFrom(ViewElement fromEl, bool withName = false)
        {
            ViewText src = fromEl as ViewText;
            if (src == null) return;

            LoadMode = true;

            // Копируем все поля
            // withName нужно для копирования формы (панели) 
            // данные при копировании панели, имя не меняем
            if (withName)
                this.Name = fromEl.Name;
            // TextType is copied first because a type change rewrites TextBefore and TextAfter.
            // Those are copied later and so override the presets.
            TextType = src.TextType;
            // Reading src.Text computes the source's current string; it is stored here as
            // base.Text.
            Text = src.Text;
            Divider = src.Divider;
            FontSize = src.FontSize;
            PositionX = src.PositionX;
            PositionY = src.PositionY;
            TextColor = src.TextColor;
            BackTextColor = src.BackTextColor;
            Alignment = src.Alignment;
            Active = src.Active;
            Predefined_1 = src.Predefined_1;
            Predefined_2 = src.Predefined_2;
            Predefined_3 = src.Predefined_3;
            Predefined_4 = src.Predefined_4;
            Predefined_5 = src.Predefined_5;
            Predefined_6 = src.Predefined_6;
            Predefined_7 = src.Predefined_7;
            Predefined_8 = src.Predefined_8;
            Predefined_9 = src.Predefined_9;
            Predefined_10 = src.Predefined_10;
            UserVariableID = src.UserVariableID;
            // Width and Height are copied after the text properties, and no UpdateSize follows, so
            // the copy keeps the source's size.
            Width = src.Width;
            Height = src.Height;
            TextBefore = src.TextBefore;
            TextAfter = src.TextAfter;
            TextFormat = src.TextFormat;
            TextCustomFormat = src.TextCustomFormat;
            DataFormat = src.DataFormat;
            Divider = src.Divider;

            // LoadMode ends as false whatever it was before this call.
            LoadMode = false;
        }

        /// <summary>
        /// Свойство UserVariableID - грузим из регистров панели
        /// </summary>
        [Category("Element")]
        [ReadOnly(false)]
        [Browsable(true)]
        [LDisplayName("pUserVarID")]
        [LDescription("pUserVarID2")]
        public override Utils.eUserVarId UserVariableID
        {
            // Only Indexed_Text and UserVar_Value trigger a resize when the variable changes.
            get { return _eUserVarId; }
            set
            {
                _eUserVarId = value;
                if (_textType == eTextType.Indexed_Text || _textType == eTextType.UserVar_Value)
                    UpdateSize();
            }
        }
    }
}

/*
 * Describes an input widget whose text shows a user variable from MainVar.USER_VAR, either as a
 * plain number or as an HH:MM time built from two adjacent slots, and mirrors its settings onto an
 * LVGL object identified by widjetID. Property setters store the value and, when the element has a
 * Parent, push the change to LVGL at once; UpdateLVGLObject reapplies everything together.
 * LoadMode, set by CopyFrom around a bulk copy, holds back the newSize flag and the font and text
 * refresh in UpdateSize. WriteToStream saves the settings as key=value lines, with colors as
 * RGB565 values and Transparent as 4.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.IO;
using System.Windows;
using DownloadTool;
using Utils;

namespace DownloadTool
{
    /// <summary>
    /// View Input
    /// </summary>
    [Serializable()]
    public class ViewInput : ViewElement
    {
        #region - Vars -

        /// <summary>
        /// Set when InputType changes outside LoadMode. FontSize also assigns it outside LoadMode,
        /// setting it only when the size really changed and clearing it otherwise.
        /// </summary>
        protected internal bool newSize = false;

        private eInputType _inputType = eInputType.Number;

        private Color _backColor = MainVar.DefWidgetBackgroundColor;
        private Color _textColor = MainVar.DefUITextColor;
        private Color _BorderColor = MainVar.DefWidgetBorderColor;

        /// <summary>
        /// The setter accepts only values below 128 (1 &lt;&lt; 7).
        /// </summary>
        private short _BorderPadding = MainVar.DefWidgetBorderPadding;

        /// <summary>
        /// When true, the LVGL object gets empty text instead of the variable's value.
        /// </summary>
        private bool _HiddenValueMode = false;

        private eFontSize _fontSize = eFontSize.F16;
        private Font _font = null;

        #endregion

        #region - Constructor -

        /// <summary>
        /// Starts as a 64 by 39 widget of type WidgetType.Input.
        /// </summary>
        public ViewInput()
        {
            wType = WidgetType.Input;
            Width = 64;
            Height = 39;
        }

        #endregion

        #region - Methods -

        /// <summary>
        /// Pushes size, text, font, colors and padding in one pass. It does nothing while Parent is
        /// null, the same guard the setters use before calling LVGL.
        /// </summary>
        public override void UpdateLVGLObject()
        {
            if (this.Parent == null) return;

            LVGL.ChangeObjectSize(widjetID, Width, Height);
            // Hidden mode sends an empty string rather than skipping the call, so switching
            // HiddenValueMode on blanks a value already on screen.
            if (!HiddenValueMode)
                LVGL.ChangeText(widjetID, Text);
            else
                LVGL.ChangeText(widjetID, "");

            LVGL.ChangeFontSize(widjetID, LVGL.FontSize2Lvgl(FontSize));
            LVGL.ChangeTextColor(widjetID, TextColor);
            LVGL.ChangeBgColor(widjetID, BackColor);
            LVGL.ChangeObjectBorderPadding(widjetID, BorderPadding);
            LVGL.ChangeObjectBorderColor(widjetID, BorderColor, LVGL.lvgl_Object_Part.LV_PART_MAIN);
        }


        #endregion

        #region - [PROPERTIES] -


        /// <summary>
        /// The getter recomputes the text from the user variable on every read and never returns
        /// what the setter stored. As a side effect, it pushes that text to LVGL when the element
        /// is attached and not hidden.
        /// </summary>
        [LDisplayName("pText")]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(true)]
        [Browsable(true), Category("Element")]
        public String Text
        {
            get
            {
                string s = getText();
                if (this.Parent != null)
                    if (!HiddenValueMode)
                        LVGL.ChangeText(widjetID, s);
                return s;
            }
            set
            {
                // The assigned string goes to base.Text and to LVGL. UpdateSize then reads Text
                // again, so when attached and not in LoadMode the display ends up showing the
                // formatted variable value, such as "07:30", not the assigned string.
                base.Text = value;
                if (this.Parent != null)
                    if (!HiddenValueMode)
                        LVGL.ChangeText(widjetID, value);
                UpdateSize();
            }
        }


        [LDescription("pDescrInputType")]
        [LDisplayName("pInputType")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [ReadOnly(false)]
        [RefreshProperties(RefreshProperties.All)]
        [Category("Element")]
        public eInputType InputType
        {
            get
            {
                return _inputType;
            }

            set
            {
                _inputType = value;
                // Outside LoadMode a type change flags a resize. Outside the designer it also
                // refreshes the read-only flags and re-formats Text for the new type.
                if (!LoadMode)
                {
                    newSize = true;
                }
                if (!Program.IsInDesignMode())
                {
                    UpdateReadOnly();
                    Text = getText();
                }
            }
        }

        /// <summary>
        /// A write-only trigger: assigning any value reapplies the read-only flags, and
        /// RefreshProperties.All makes the property grid redraw every property.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public bool DoRefresh
        {
            set
            {
                UpdateReadOnly();
            }
        }

        [DefaultValue(typeof(Color), "0xF8FCF8"), LDescription("pDescrWidgetBackColor"), LDisplayName("pWidgetBackColor")]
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
                // Transparent is kept as is. Any other color is round-tripped through
                // Color_to_RGB565 and back, so the stored color is exactly the value WriteToStream
                // will save.
                if (value == Color.Transparent)
                    _backColor = value;
                else
                    _backColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
                if (this.Parent != null)
                    LVGL.ChangeBgColor(widjetID, _backColor);
            }
        }

        [DefaultValue(typeof(Color), "0x000000"), LDescription("pDescrTextColor"), LDisplayName("pTextColor")]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor)), ReadOnly(false), Category("Element")]
        public Color TextColor
        {
            get
            {
                return _textColor;
            }

            set
            {

                // Uses the same RGB565 round trip as BackColor.
                if (value == Color.Transparent)
                    _textColor = value;
                else
                    _textColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));

                if (this.Parent != null)
                    LVGL.ChangeTextColor(widjetID, _textColor);
            }
        }


        [DefaultValue(typeof(Color), "0xE0E0E0"), LDescription("pDescrWidgetBorderColor"), LDisplayName("pWidgetBorderColor")]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor)), ReadOnly(false), Category("Element")]
        public Color BorderColor
        {
            get
            {
                return _BorderColor;
            }

            set
            {
                // Uses the same RGB565 round trip as BackColor.
                if (value == Color.Transparent)
                    _BorderColor = value;
                else
                    _BorderColor = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));

                if (this.Parent != null)
                    LVGL.ChangeObjectBorderColor(widjetID, _BorderColor, LVGL.lvgl_Object_Part.LV_PART_MAIN);
            }
        }



        [LDisplayName("pWidgetBorderPadding"), LDescription("pDescrWidgetBorderPadding"), Category("Element")]
        [ReadOnly(false)]
        public short BorderPadding
        {
            get
            {
                return _BorderPadding;
            }

            set
            {
                // Values of 128 or more are ignored and the previous padding stays. Smaller
                // values, including negative ones, are stored.
                if (value < (1 << 7))
                {
                    _BorderPadding = value;
                    if (this.Parent != null) LVGL.ChangeObjectBorderPadding(widjetID, _BorderPadding);
                }
            }
        }


        [LDisplayName("pHiddenValueMode"), LDescription("pHiddenValueModeDescr")]
        [ReadOnly(false), Category("Element")]
        public bool HiddenValueMode
        {
            get
            {
                return _HiddenValueMode;
            }

            set
            {
                // Only an actual change triggers a full UpdateLVGLObject, which resends the text,
                // blank or real, along with every other setting.
                if (_HiddenValueMode != value)
                {
                    _HiddenValueMode = value;
                    UpdateLVGLObject();
                }
            }
        }

        [LDescription("pDescrFontSize"), LDisplayName("pFontSize")]
        [ReadOnly(false), Category("Element")]
        public eFontSize FontSize
        {
            get
            {
                return _fontSize;
            }

            set
            {
                eFontSize old = _fontSize;

                _fontSize = value;

                if (!LoadMode)
                {
                    // Recomputed on every set outside LoadMode, so setting the same size again
                    // clears a pending flag. UpdateSize runs regardless, but it does no work
                    // itself in LoadMode.
                    newSize = _fontSize != old;
                }
                UpdateSize();
            }
        }

        /// <summary>
        /// Builds the display text from MainVar.USER_VAR at UserVariableID. Time mode also reads
        /// the next slot as minutes, which stays 0 when UserVariableID is the last index. Input
        /// types other than Number and Time produce an empty string.
        /// </summary>
        String getText()
        {
            String t = "";
            int val = MainVar.USER_VAR[(int)UserVariableID];
            int val2 = 0;
            if ((int)UserVariableID + 1 < MainVar.USER_VAR.Length)
                val2 = MainVar.USER_VAR[(int)UserVariableID + 1];
            try
            {
                switch (_inputType)
                {
                    case eInputType.Number:
                        t = val.ToString();
                        break;

                    case eInputType.Time:
                        // Out-of-range parts fall back to 0: hours 9 and minutes 5 give "09:05",
                        // while hours 25 and minutes 70 give "00:00".
                        if (val < 0 || val > 23) val = 0;
                        if (val2 < 0 || val2 > 59) val2 = 0;
                        t = val.ToString("D2") + ":" + val2.ToString("D2");
                        break;
                }
            }
            catch { }

            return t;

        }

        [LDisplayName("pUserVarID")]
        [LDescription("pUserVarIDDescr")]
        [RefreshProperties(RefreshProperties.All)]
        [Editor(typeof(UserVarIDEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(UserVarIDConverter))]
        [Category("Element")]
        public override eUserVarId UserVariableID
        {
            get
            {
                return base.UserVariableID;
            }
            set
            {
                // Binding another variable refreshes the font and displayed text through
                // UpdateSize.
                base.UserVariableID = value;
                UpdateSize();
            }
        }

        /// <summary>
        /// Resends the font size and, unless hidden, the current text; it is skipped while detached
        /// or in LoadMode. Reading Text here already pushes the text once, and the explicit
        /// ChangeText sends it again.
        /// </summary>
        public void UpdateSize()
        {
            if (this.Parent != null && !LoadMode)
            {
                string tx = Text;
                LVGL.ChangeFontSize(widjetID, LVGL.FontSize2Lvgl(FontSize));
                if (!HiddenValueMode)
                    LVGL.ChangeText(widjetID, tx);
            }
        }


        #endregion

        #region - Methods (Read/Write/Copy) - 

        /// <summary>
        /// Writes a "*****" header line, a $Name line, then one key=value line per setting, with
        /// enums as their numeric values. Returns false if any write throws, and lines written
        /// before the failure stay in the stream.
        /// </summary>
        public override bool WriteToStream(StreamWriter f)
        {

            try
            {
                f.WriteLine("***** {0} *****", this.Name);
                f.WriteLine("${0}", this.Name);
                f.WriteLine("UserVariableID=" + ((ushort)UserVariableID));
                f.WriteLine("InputType=" + ((ushort)InputType));
                f.WriteLine("FontSize=" + ((int)FontSize));
                f.WriteLine("Width=" + Width.ToString());
                f.WriteLine("Height=" + Height.ToString());
                f.WriteLine("PositionX=" + PositionX.ToString());
                f.WriteLine("PositionY=" + PositionY.ToString());
                // Transparent is written as the marker 4 instead of an RGB565 value; the same
                // applies to the other two colors.
                if (TextColor == Color.Transparent)
                    f.WriteLine("TextColor=4");
                else
                    f.WriteLine("TextColor=" + MainVar.Color_to_RGB565(TextColor));
                if (BackColor == Color.Transparent)
                    f.WriteLine("BackColor=4");
                else
                    f.WriteLine("BackColor=" + MainVar.Color_to_RGB565(BackColor));
                if (BorderColor == Color.Transparent)
                    f.WriteLine("BorderColor=4");
                else
                    f.WriteLine("BorderColor=" + MainVar.Color_to_RGB565(BorderColor));
                f.WriteLine("BorderPadding=" + BorderPadding.ToString());
                f.WriteLine("HiddenValueMode=" + HiddenValueMode.ToString());
                return true;
            }
            catch (Exception )
            {
            }
            return false;
        }

        /// <summary>
        /// Copies every setting from another ViewInput and ignores any other element type; the name
        /// is copied only when withName is true. LoadMode stays true during the copy, so InputType
        /// and FontSize do not flag newSize and UpdateSize skips its LVGL refresh. Setters that
        /// check only Parent, such as the colors and HiddenValueMode, still push to LVGL.
        /// </summary>
        public override void CopyFrom(ViewElement fromEl, bool withName = false)
        {
            ViewInput jedi = fromEl as ViewInput;
            if (jedi == null)
                return;

            LoadMode = true;
            if(withName)
                this.Name = fromEl.Name;

            UserVariableID = jedi.UserVariableID;
            InputType = jedi.InputType;
            FontSize = jedi.FontSize;
            Width = jedi.Width;
            Height = jedi.Height;
            PositionX = jedi.PositionX;
            PositionY = jedi.PositionY;
            TextColor = jedi.TextColor;
            BackColor = jedi.BackColor;
            BorderColor = jedi.BorderColor;
            BorderPadding = jedi.BorderPadding;
            HiddenValueMode = jedi.HiddenValueMode;


            // Cleared at the end, so LoadMode is false after any copy that gets this far.
            LoadMode = false;

        }

    }
    #endregion




}

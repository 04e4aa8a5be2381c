/*
 * Describes an on/off switch widget bound to a user variable: it shows the on state and
 * BackColorOn when MainVar.USER_VAR at UserVariableID equals ValueOn, and BackColorOff otherwise.
 * Most setters funnel into setState, which re-reads the variable and redraws the knob color, the
 * state and the background on the LVGL object, so the display follows any change. LVGL calls
 * happen only while the element has a Parent. WriteToStream and CopyFrom save and copy the same
 * set of properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Windows;
using System.Drawing.Design;
using Utils;

namespace DownloadTool
{
    /// <summary>
    /// View Switch
    /// </summary>
    [Serializable()]
    public class ViewSwitch : ViewElement
    {
        #region - Vars -

        private Color _backColorOff = MainVar.DefSwitchColorOff;
        private Color _backColorOn = MainVar.DefSwitchColorOn;
        private Color _knobColor = MainVar.DefSwitchKnobColor;

        /// <summary>
        /// Only _vOn is compared with the variable when choosing the displayed state; _vOff is
        /// stored and saved but not tested.
        /// </summary>
        private short _vOff = 0;
        private short _vOn = 1;

        #endregion

        #region - Costructor -

        /// <summary>
        /// Starts as a 60 by 25 switch.
        /// </summary>
        public ViewSwitch()
        {
            wType = WidgetType.Switch;
            Width = 60;
            Height = 25;

        }

        #endregion

        #region - Methods -
        /// <summary>
        /// Only size and state are sent here, because setState already covers the knob and
        /// background colors.
        /// </summary>
        public override void UpdateLVGLObject()
        {
            if (this.Parent == null) return;

            LVGL.ChangeObjectSize(widjetID, Width, Height);

            setState();

        }

        #endregion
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


        #region  - [PROPERTIES] - Switch


        [DefaultValue(typeof(Color), "0xE0E0E0"), LDescription("pDescrColorOff"), LDisplayName("pColorOff")]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor)), ReadOnly(false), Category("Element")]
        public Color BackColorOff
        {
            get
            {
                return _backColorOff;
            }

            set
            {
                // Stored with the RGB565 round trip, then redrawn through setState, since which
                // background is visible depends on the current variable value.
                if (value == Color.Transparent)
                    _backColorOff = value;
                else
                    _backColorOff = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
                setState();

            }
        }
        [DefaultValue(typeof(Color), "0x2094F0"), LDescription("pDescrColorOn"), LDisplayName("pColorOn")]
        [TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        [Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor)), ReadOnly(false), Category("Element")]
        public Color BackColorOn
        {
            get
            {
                return _backColorOn;
            }

            set
            {
                if (value == Color.Transparent)
                    _backColorOn = value;
                else
                    _backColorOn = MainVar.RGB565_to_Color(MainVar.Color_to_RGB565(value));
                setState();
            }
        }

        [DefaultValue(typeof(Color), "0xF8FCF8"), LDescription("pDescrKnobColor"), LDisplayName("pKnobColor")]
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

                // The knob color does not depend on state, so it is pushed directly.
                if (this.Parent != null) LVGL.ChangeObjectPartColor(widjetID, _knobColor, LVGL.lvgl_Object_Part.LV_PART_KNOB);
            }
        }



        [LDisplayName("pValueOff"), LDescription("pValueOffDescr")]
        [Category("Element")]
        public short ValueOff
        {
            get
            {
                return _vOff;
            }

            set
            {
                // Only a real change triggers a redraw.
                if ((_vOff != value))
                {
                    _vOff = value;
                    setState();
                }
            }
        }

        [LDescription("pValueOnDescr"), LDisplayName("pValueOn")]
        [Category("Element")]
        public short ValueOn
        {
            get
            {
                return _vOn;
            }

            set
            {
                if ((_vOn != value))
                {
                    _vOn = value;
                    setState();
                }
            }
        }

        /// <summary>
        /// Resets the state to 0 first and raises it to 1 only on a match, so a value that no
        /// longer matches leaves the switch off. Example: with ValueOn 1, ValueOff 0 and the
        /// variable at 2, the switch shows the off state with BackColorOff.
        /// </summary>
        void setState()
        {
            if (this.Parent != null)
            {
                LVGL.ChangeObjectPartColor(widjetID, _knobColor, LVGL.lvgl_Object_Part.LV_PART_KNOB);
                LVGL.ObjSetState(widjetID, 0);
                // Reads the live variable each time, so calling setState after the variable
                // changes is enough to refresh the display.
                int valState = MainVar.USER_VAR[(int)UserVariableID];
                if (valState == ValueOn)
                {
                    LVGL.ObjSetState(widjetID, 1);
                    LVGL.ChangeBgColor(widjetID, BackColorOn);
                }
                else
                {
                    LVGL.ChangeBgColor(widjetID, BackColorOff);
                }
            }

        }

        #endregion

        #region  - [PROPERTIES] - Common


        [LDisplayName("pUserVarID")]
        [LDescription("pUserVarIDDescr3")]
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
                // Binding another variable immediately redraws from that variable's value.
                base.UserVariableID = value;
                setState();
            }
        }


        #endregion

        #region - Methods (Read/Write/Copy) - 

        /// <summary>
        /// Writes the header, the $Name line and one key=value line per setting, with
        /// UserVariableID as a number. Returns false if any write throws, and earlier lines stay
        /// written.
        /// </summary>
        public override bool WriteToStream(StreamWriter f)
        {

            try
            {
                f.WriteLine("***** {0} *****", this.Name);
                f.WriteLine("${0}", this.Name);
                f.WriteLine("UserVariableID=" + ((ushort)UserVariableID));
                f.WriteLine("Width=" + Width.ToString());
                f.WriteLine("Height=" + Height.ToString());
                f.WriteLine("PositionX=" + PositionX.ToString());
                f.WriteLine("PositionY=" + PositionY.ToString());
                f.WriteLine("ValueOff=" + ValueOff.ToString());
                f.WriteLine("ValueOn=" + ValueOn.ToString());
                // Transparent is written as the marker 4; the on and knob colors use the same
                // rule.
                if (BackColorOff == Color.Transparent)
                    f.WriteLine("BackColorOff=4");
                else
                    f.WriteLine("BackColorOff=" + MainVar.Color_to_RGB565(BackColorOff));
                if (BackColorOn == Color.Transparent)
                    f.WriteLine("BackColorOn=4");
                else
                    f.WriteLine("BackColorOn=" + MainVar.Color_to_RGB565(BackColorOn));
                if (KnobColor == Color.Transparent)
                    f.WriteLine("KnobColor=4");
                else
                    f.WriteLine("KnobColor=" + MainVar.Color_to_RGB565(KnobColor));
                return true;
            }
            catch (Exception )
            {
            }
            return false;
        }

        /// <summary>
        /// LoadMode is set, but no setter in this class checks it, so the color, ID and value
        /// assignments each call setState and, when attached, redraw. Each redraw reads the fields
        /// already copied, so the final one reflects the copied colors, variable and values.
        /// </summary>
        public override void CopyFrom(ViewElement fromEl, bool withName = false)
        {
            ViewSwitch jedi = fromEl as ViewSwitch;
            if (jedi == null)
                return;

            LoadMode = true;
            if(withName)
                this.Name = fromEl.Name;

            PositionX = jedi.PositionX;
            PositionY = jedi.PositionY;
            BackColorOff = jedi.BackColorOff;
            BackColorOn = jedi.BackColorOn;
            KnobColor = jedi.KnobColor;
            UserVariableID = jedi.UserVariableID;
            Width = jedi.Width;
            Height = jedi.Height;
            ValueOff = jedi.ValueOff;
            ValueOn = jedi.ValueOn;

            // Cleared at the end, so LoadMode is false after any copy that gets this far.
            LoadMode = false;
        }

    }
    #endregion




}

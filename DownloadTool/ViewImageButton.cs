/*
 * Models an image button widget in the designer, holding its colour, value range, step and user
 * variable. Each change is pushed to the widget's LVGL object once the element has a Parent. Each
 * range setter resends min, max and step together through setRange, and UpdateLVGLObject resends
 * colour, size and range in one call. WriteToStream writes a Name header and then Key=Value lines.
 * CopyFrom takes every setting from another ViewImageButton while LoadMode is on.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.IO;
using Utils;

namespace DownloadTool
{
    [Serializable]
    public class ViewImageButton : ViewElement
    {
        private Color _buttonColor = MainVar.DefButtonColor;

        /// <summary>
        /// Signed 16-bit bounds, 0 to 100 by default; nothing in this class checks that the minimum
        /// stays below the maximum.
        /// </summary>
        private Int16 _min = 0, _max = 100;

        private UInt16 _step = 1;

        public ViewImageButton() : base()
        {
            // Sets the kind tag and a 100 x 40 default size before the element is placed.
            wType = WidgetType.ImageButton;
            this.Width = 100; this.Height = 40;
        }

        public override void UpdateLVGLObject()
        {
            // Without a Parent nothing is sent to LVGL; the stored fields keep the values until a
            // later call finds a Parent.
            if (Parent == null) return;
            LVGL.ChangeBgColor(widjetID, ButtonColor);
            LVGL.ChangeObjectSize(widjetID, Width, Height);
            setRange();
        }


        protected override void UpdateReadOnly()
        {
            SetReadOnly("MinValue", new eButtonType[] { eButtonType.Dimming, eButtonType.Increment, eButtonType.Decrement, eButtonType.Single_Step_Decrement, eButtonType.Single_Step_Increment, eButtonType.Scroll });
            SetReadOnly("MaxValue", new eButtonType[] { eButtonType.Dimming, eButtonType.Increment, eButtonType.Decrement, eButtonType.Single_Step_Decrement, eButtonType.Single_Step_Increment, eButtonType.Scroll });
            SetReadOnly("StepSize", new eButtonType[] { eButtonType.Dimming, eButtonType.Increment, eButtonType.Decrement, eButtonType.Single_Step_Decrement, eButtonType.Single_Step_Increment, eButtonType.Scroll });
            SetReadOnly("UserVariableID", new eButtonType[] { eButtonType.OnOff, eButtonType.Dimming, eButtonType.Increment, eButtonType.Decrement, eButtonType.Single_Step_Decrement, eButtonType.Single_Step_Increment, eButtonType.Scroll, eButtonType.OnDuringPress });
        }
        /// <summary>
        /// RefreshProperties.All makes the property grid re-read every property after this
        /// write-only property is set.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public bool DoRefresh { set { UpdateReadOnly(); } }

        [Category("Element"), DefaultValue(typeof(Color), "0x2094F0"), ReadOnly(false), LDescription("pDescrButtonColor"), LDisplayName("pButtonColor"), Editor(typeof(MyColorEditorStdWinColorDlgWithTransparencyButton), typeof(UITypeEditor)), TypeConverter(typeof(MyTypeConverterStdWinColorDlg))]
        public Color ButtonColor
        {
            get { return _buttonColor; }
            set
            {
                _buttonColor = value;
                // Like every setter here, it changes the field first and reaches LVGL only when a
                // Parent exists.
                if (Parent != null) LVGL.ChangeBgColor(widjetID, _buttonColor);
            }
        }


        private void SetReadOnly(String propName, eButtonType[] btnTypes)
        {
            if (Program.IsInDesignMode())
            {
            }
        }

        [Category("Element"), LDisplayName("pMinValue"), LDescription("pMinValueDescr")]
        public Int16 MinValue
        {
            get { return _min; }
            // Each of the three range setters resends all three values, so changing one resends
            // the other two as stored.
            set { _min = value; setRange(); }
        }

        [Category("Element"), LDisplayName("pMaxValue"), LDescription("pMaxValueDescr")]
        public Int16 MaxValue
        {
            get { return _max; }
            set { _max = value; setRange(); }
        }

        [Category("Element"), LDisplayName("pStepSize"), LDescription("pStepSizeDescr")]
        public UInt16 StepSize
        {
            get { return _step; }
            set { _step = value; setRange(); }
        }

        private void setRange() { if (Parent != null) LVGL.SetRange(widjetID, MinValue, MaxValue, StepSize); }

        [Category("Element"), LDisplayName("pUserVarID"), LDescription("pUserVarIDDescr"), Editor(typeof(UserVarIDEditor), typeof(UITypeEditor)), TypeConverter(typeof(UserVarIDConverter))]
        public override eUserVarId UserVariableID { get; set; }

        public override Boolean WriteToStream(StreamWriter f)
        {
            try
            {
                f.WriteLine("***** {0} *****", Name);
                f.WriteLine("${0}", Name);
                f.WriteLine("MinValue=" + MinValue.ToString());
                f.WriteLine("MaxValue=" + MaxValue.ToString());
                f.WriteLine("StepSize=" + StepSize.ToString());
                // The enum is written as its 16-bit number, not as its name.
                f.WriteLine("UserVariableID=" + ((UInt16)UserVariableID).ToString());
                f.WriteLine("Width=" + Width.ToString());
                f.WriteLine("Height=" + Height.ToString());
                f.WriteLine("PositionX=" + PositionX.ToString());
                f.WriteLine("PositionY=" + PositionY.ToString());
                // The colour is stored as the number MainVar.Color_to_RGB565 returns, not as the
                // Color itself.
                f.WriteLine("ButtonColor=" + MainVar.Color_to_RGB565(ButtonColor).ToString());
                return true;
            }
            catch (Exception)
            {
                // Any failure while writing is reported as false instead of being thrown.
                return false;
            }
        }

        public override void CopyFrom(ViewElement fromEl, Boolean withName = false)
        {
            ViewImageButton el = fromEl as ViewImageButton;
            // An element of another kind is ignored without error.
            if (el == null) return;
            LoadMode = true;
            if (withName) Name = fromEl.Name;
            PositionX = el.PositionX; PositionY = el.PositionY;
            // Each assignment goes through its setter, so with a Parent the range is sent to LVGL
            // three times, the first time with the new MaxValue and the old MinValue.
            MaxValue = el.MaxValue; MinValue = el.MinValue; StepSize = el.StepSize;
            ButtonColor = el.ButtonColor;
            UserVariableID = el.UserVariableID;
            Width = el.Width; Height = el.Height;
            LoadMode = false;
        }
    }
}

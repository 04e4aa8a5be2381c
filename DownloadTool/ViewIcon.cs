/*
 * Implements the icon widget of a display screen, which shows either one fixed picture or one
 * picked from ten by the current value of a user variable. Property setters store the mode and
 * picture numbers and then call UpdateLVGLObject, which through UpdateIcon fetches the image from
 * MainVar, writes it as a 16-bit RGB565 bitmap to a temporary file and passes that path to LVGL.
 * While LoadMode is set, as during CopyFrom, setters skip the range check and the preview refresh.
 * WriteToStream saves the settings as key=value lines, and UpdateReadOnly shows only the grid
 * entries the current mode uses.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using Utils;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.ComponentModel;

namespace DownloadTool
{
    /// <summary>
    /// Keeps ten picture numbers in one array; slot 0 serves both Fixed mode and value 0 of Indexed
    /// mode.
    /// </summary>
    [Serializable]
    public class ViewIcon : ViewElement
    {
        private eIconType _iconType = eIconType.Fixed;
        /// <summary>
        /// Path of this widget's bitmap file, created on the first image load and overwritten by
        /// every later refresh.
        /// </summary>
        private string fTmpName = null;
        private Image _image = null;
        private bool newSize = false;
        /// <summary>
        /// Picture_Id_1 to Picture_Id_10 map to indexes 0 to 9, which are the picks for variable
        /// values 0 to 9.
        /// </summary>
        readonly ushort[] _pictureId = new ushort[10];
        private eUserVarId _eUserVarId = eUserVarId.UserVar_1_HR0;

        /// <summary>
        /// Copied from MainVar when the class is first initialized, so later changes to the MainVar
        /// values are not seen here.
        /// </summary>
        public static ushort WR_StartReg = MainVar.IconsStartReg;
        public static ushort WR_RegsCnt = MainVar.IconRegsCnt;

        
        /// <summary>
        /// Going through the IconType setter makes UpdateReadOnly hide the indexed-only properties
        /// from the start; the preview refresh in that setter returns at once because the widget
        /// has no parent yet.
        /// </summary>
        public ViewIcon()
            : base()
        {
            wType = WidgetType.Icon;
            IconType = eIconType.Fixed;
        }

        /// <summary>
        /// The size is sent after UpdateIcon because UpdateIcon may change Width and Height to the
        /// picture's size.
        /// </summary>
        public override void UpdateLVGLObject()
        {
            if (this.Parent == null || LoadMode)
                return;
            if (Program.IsInDesignMode())
                return;
            UpdateIcon();
            LVGL.ChangeObjectSize(widjetID, Width, Height);            
        }

        /// <summary>
        /// Works only while the parent panel is Active; an exception anywhere in the lookup,
        /// conversion or file writing is caught and ignored, so LVGL keeps the image it already
        /// had.
        /// </summary>
        public void UpdateIcon()
        {
            if (this.Parent == null || (this.Parent != null && !(this.Parent as DisplayPanel).Active))
                return;
            if (Program.IsInDesignMode())
                return;
            // Cleared first, so a mode outside the two cases leaves no image and nothing is
            // written.
            _image = null;
            bool hadTransparentFlag = false;
            
            try
            {
                switch (_iconType)
                {
                    case eIconType.Fixed:
                        _image = MainVar.GetIconImage(_pictureId[0]);
                        hadTransparentFlag = MainVar.GetIconChromaKeyTransparencyFlag(_pictureId[0]);
                        break;
                    case eIconType.Indexed:
                        // The variable's value picks the slot: value 3, for example, selects
                        // Picture_Id_4, that is _pictureId[3]; negative values and values above 9
                        // fall back to Picture_Id_1.
                        int userValueInt = MainVar.USER_VAR[(int)UserVariableID];
                        int pictureId = 0;
                        if (userValueInt == 0) pictureId = Picture_Id_1;
                        else if (userValueInt == 1) pictureId = Picture_Id_2;
                        else if (userValueInt == 2) pictureId = Picture_Id_3;
                        else if (userValueInt == 3) pictureId = Picture_Id_4;
                        else if (userValueInt == 4) pictureId = Picture_Id_5;
                        else if (userValueInt == 5) pictureId = Picture_Id_6;
                        else if (userValueInt == 6) pictureId = Picture_Id_7;
                        else if (userValueInt == 7) pictureId = Picture_Id_8;
                        else if (userValueInt == 8) pictureId = Picture_Id_9;
                        else if (userValueInt == 9) pictureId = Picture_Id_10;
                        else pictureId = Picture_Id_1;
                        _image = MainVar.GetIconImage(pictureId);
                        hadTransparentFlag = MainVar.GetIconChromaKeyTransparencyFlag(pictureId);
                        break;
                    default:
                        break;
                }

                if (_image != null)
                {
                    // The file name is made once per widget: a temp name is obtained and its
                    // extension changed to .bmp.
                    if (string.IsNullOrEmpty(fTmpName))
                    {
                        fTmpName = System.IO.Path.GetTempFileName();
                        fTmpName = System.IO.Path.ChangeExtension(fTmpName, ".bmp");
                    }
                    // An RGB565 image is saved as it is; any other format is drawn onto a new
                    // RGB565 bitmap of the same size, so the file given to LVGL always has that
                    // pixel format.
                    if (_image.PixelFormat == PixelFormat.Format16bppRgb565)
                    {
                        _image.Save(fTmpName, ImageFormat.Bmp);
                    }
                    else
                    {
                        using Bitmap imgSource = new Bitmap(_image);
                        using Bitmap imgTarget = MainVar.NewRgb565Bitmap(imgSource.Width, imgSource.Height);
                        using (var gr = Graphics.FromImage(imgTarget))
                        {
                            gr.DrawImage(imgSource, new Rectangle(0, 0, imgTarget.Width, imgTarget.Height));
                        }
                        imgTarget.Save(fTmpName, ImageFormat.Bmp);
                    }
                    // For a picture with the chroma-key transparency flag, byte 8 of the saved
                    // file, the first byte of the BMP header's second reserved field, is set to 1;
                    // the pixel data is left unchanged.
                    if (hadTransparentFlag)
                    {
                        byte[] imageContent = System.IO.File.ReadAllBytes(fTmpName);

                        imageContent[8] = 1;
                        File.WriteAllBytes(fTmpName, imageContent);
                    }
                    // LVGL file paths begin with a drive letter and colon, hence the "A:" before
                    // the temp path.
                    LVGL.SetIconFromFile(widjetID, "A:" + fTmpName);

                    // The widget always takes the picture's size, replacing any Width or Height
                    // set by hand; UpdateLVGLObject then sends that size to LVGL.
                    if (_image.Width != Width) Width = _image.Width;
                    if (_image.Height != Height) Height = _image.Height;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Picture_Id_1 is always passed true; UserVariableID and Picture_Id_2 to Picture_Id_10 get
        /// whether the mode is Indexed. The loop builds those names from 2 to 10, so they must
        /// match the property names exactly.
        /// </summary>
        protected override void UpdateReadOnly()
        {
            SetBrowsable("Picture_Id_1", true);
            SetBrowsable("UserVariableID", _iconType == eIconType.Indexed);
            for (int i = 2; i <= 10; i++)
            {
                SetBrowsable("Picture_Id_" + i.ToString(), _iconType == eIconType.Indexed);
            }
        }

        /*** Properties ***/
        #region Properties
        [Category("Element")]
        [LDisplayName("pIconType")]
        [LDescription("pDescrIconType")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        public eIconType IconType
        {
            get { return _iconType; }
            set
            {
                if (Program.IsInDesignMode())
                    return;
                if (!LoadMode)
                    newSize = true;
                // UpdateReadOnly runs before the preview refresh so the grid's entries match the
                // new mode; RefreshProperties.All makes the grid re-read them after the change.
                _iconType = value;
                UpdateReadOnly();
                UpdateLVGLObject();
            }
        }

        /// <summary>
        /// Sets the ReadOnly attribute of the named property by writing its private isReadOnly
        /// field through reflection: read-only unless the current mode is among the given ones.
        /// Passing {Indexed} while the mode is Fixed, for example, makes it read-only.
        /// </summary>
        void SetReadOnly(string propName, eIconType[] iconType)
        {
            if (Program.IsInDesignMode())
                return;
            var descriptor = TypeDescriptor.GetProperties(this.GetType())[propName];
            var attribute = (ReadOnlyAttribute)descriptor.Attributes[typeof(ReadOnlyAttribute)];
            if (attribute != null)
            {
                var field = MainVar.AttributeField(attribute, "isReadOnly");
                // The attribute comes from the type's descriptor, so the change applies to every
                // ViewIcon, not only this one.
                if (field != null) field.SetValue(attribute, !Array.Exists<eIconType>(iconType, x => x == _iconType));
            }
        }
        /// <summary>
        /// Same reflection path, but writes the given value to the read-only flag directly.
        /// </summary>
        void SetReadOnly(string propName, bool value)
        {
            if (Program.IsInDesignMode())
                return;
            var descriptor = TypeDescriptor.GetProperties(this.GetType())[propName];
            var attribute = (ReadOnlyAttribute)descriptor.Attributes[typeof(ReadOnlyAttribute)];
            if (attribute != null)
            {
                var field = MainVar.AttributeField(attribute, "isReadOnly");
                if (field != null) field.SetValue(attribute, value);
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Editor(typeof(IconComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pPictureID", " 1")]
        [LDescription("pPictureIDDescr")]
        public ushort Picture_Id_1
        {
            get { return _pictureId[0]; }
            set
            {
                // Outside loading, numbers at or beyond the count of MainForm.IList items are
                // dropped silently; while loading, any number is kept.
                if (!LoadMode)
                if (value >= MainForm.IList.Items.Count)
                    return;
                // Unlike the other nine setters, value 0 always passes, so choosing picture 0
                // again still refreshes the preview.
                if (_pictureId[0] != value || value == 0)
                {
                    if (!LoadMode)
                        newSize = true;
                    _pictureId[0] = value;
                    // The refresh is skipped while loading; the other setters get the same effect
                    // from UpdateLVGLObject's own LoadMode check.
                    if (!LoadMode)
                        UpdateLVGLObject();
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Editor(typeof(IconComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pPictureID", " 2")]
        [LDescription("pPictureIDDescr")]
        public ushort Picture_Id_2
        {
            get { return _pictureId[1]; }
            set
            {
                // Same range check as Picture_Id_1; the refresh changes the preview only in
                // Indexed mode while the variable holds 1.
                if (!LoadMode)
                if (value >= MainForm.IList.Items.Count)
                    return;
                if (_pictureId[1] != value)
                {
                    _pictureId[1] = value;
                    UpdateLVGLObject();
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Editor(typeof(IconComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pPictureID", " 3")]
        [LDescription("pPictureIDDescr")]
        public ushort Picture_Id_3
        {
            get { return _pictureId[2]; }
            set
            {
                // Slot for variable value 2; same range check and refresh rule as the other slots.
                if (!LoadMode)
                if (value >= MainForm.IList.Items.Count)
                    return;
                if (_pictureId[2] != value)
                {
                    _pictureId[2] = value;
                    UpdateLVGLObject();
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Editor(typeof(IconComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pPictureID", " 4")]
        [LDescription("pPictureIDDescr")]
        public ushort Picture_Id_4
        {
            get { return _pictureId[3]; }
            set
            {
                if (!LoadMode)
                if (value >= MainForm.IList.Items.Count)
                    return;
                if (_pictureId[3] != value)
                {
                    _pictureId[3] = value;
                    UpdateLVGLObject();
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Editor(typeof(IconComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pPictureID", " 5")]
        [LDescription("pPictureIDDescr")]
        public ushort Picture_Id_5
        {
            get { return _pictureId[4]; }
            set
            {
                if (!LoadMode)
                if (value >= MainForm.IList.Items.Count)
                    return;
                if (_pictureId[4] != value)
                {
                    _pictureId[4] = value;
                    UpdateLVGLObject();
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Editor(typeof(IconComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pPictureID", " 6")]
        [LDescription("pPictureIDDescr")]
        public ushort Picture_Id_6
        {
            get { return _pictureId[5]; }
            set
            {
                if (!LoadMode)
                if (value >= MainForm.IList.Items.Count)
                    return;
                if (_pictureId[5] != value)
                {
                    _pictureId[5] = value;
                    UpdateLVGLObject();
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Editor(typeof(IconComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pPictureID", " 7")]
        [LDescription("pPictureIDDescr")]
        public ushort Picture_Id_7
        {
            get { return _pictureId[6]; }
            set
            {
                if (!LoadMode)
                if (value >= MainForm.IList.Items.Count)
                    return;
                if (_pictureId[6] != value)
                {
                    _pictureId[6] = value;
                    UpdateLVGLObject();
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Editor(typeof(IconComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pPictureID", " 8")]
        [LDescription("pPictureIDDescr")]
        public ushort Picture_Id_8
        {
            get { return _pictureId[7]; }
            set
            {
                if (!LoadMode)
                if (value >= MainForm.IList.Items.Count)
                    return;
                if (_pictureId[7] != value)
                {
                    _pictureId[7] = value;
                    UpdateLVGLObject();
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Editor(typeof(IconComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pPictureID", " 9")]
        [LDescription("pPictureIDDescr")]
        public ushort Picture_Id_9
        {
            get { return _pictureId[8]; }
            set
            {
                if (!LoadMode)
                if (value >= MainForm.IList.Items.Count)
                    return;
                if (_pictureId[8] != value)
                {
                    _pictureId[8] = value;
                    UpdateLVGLObject();
                }
            }
        }

        [Category("Element")]
        [ReadOnly(false)]
        [Browsable(false)]
        [Editor(typeof(IconComboEditor), typeof(UITypeEditor))]
        [LDisplayName("pPictureID", " 10")]
        [LDescription("pPictureIDDescr")]
        public ushort Picture_Id_10
        {
            get { return _pictureId[9]; }
            set
            {
                // Slot for variable value 9, the last one; any larger value shows Picture_Id_1
                // instead.
                if (!LoadMode)
                if (value >= MainForm.IList.Items.Count)
                    return;
                if (_pictureId[9] != value)
                {
                    _pictureId[9] = value;
                    UpdateLVGLObject();
                }
            }
        }
        #endregion
        // -------------------------------------------------------------------------------

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
        }

        /// <summary>
        /// Writes a header line, a line with the name after "$", then one key=value line per
        /// setting, with enums as their UInt16 numbers. Returns false if any write throws, possibly
        /// after part of the block was already written.
        /// </summary>
        public override bool WriteToStream(System.IO.StreamWriter f)
        {
            try
            {
                f.WriteLine("***** {0} *****", this.Name);
                f.WriteLine("${0}", this.Name);
                f.WriteLine("IconType=" + ((UInt16)IconType).ToString());
                f.WriteLine("Width=" + Width.ToString());
                f.WriteLine("Height=" + Height.ToString());
                f.WriteLine("PositionX=" + PositionX.ToString());
                f.WriteLine("PositionY=" + PositionY.ToString());
                f.WriteLine("UserVariableID=" + ((UInt16)UserVariableID).ToString());
                f.WriteLine("Picture_Id_1=" + Picture_Id_1.ToString());
                f.WriteLine("Picture_Id_2=" + Picture_Id_2.ToString());
                f.WriteLine("Picture_Id_3=" + Picture_Id_3.ToString());
                f.WriteLine("Picture_Id_4=" + Picture_Id_4.ToString());
                f.WriteLine("Picture_Id_5=" + Picture_Id_5.ToString());
                f.WriteLine("Picture_Id_6=" + Picture_Id_6.ToString());
                f.WriteLine("Picture_Id_7=" + Picture_Id_7.ToString());
                f.WriteLine("Picture_Id_8=" + Picture_Id_8.ToString());
                f.WriteLine("Picture_Id_9=" + Picture_Id_9.ToString());
                f.WriteLine("Picture_Id_10=" + Picture_Id_10.ToString());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies settings from another ViewIcon and does nothing for other element types. LoadMode
        /// stays set throughout, so range checks and most preview refreshes are skipped, and no
        /// refresh follows when it is cleared.
        /// </summary>
        public override void CopyFrom(ViewElement fromEl, bool withName = false)
        {
            ViewIcon f = fromEl as ViewIcon;
            if (f  == null) return;
            LoadMode = true;
            if (withName) this.Name = fromEl.Name;
            // Copied first; its setter runs UpdateReadOnly for the new mode, while its
            // UpdateLVGLObject call returns because LoadMode is set.
            IconType = f.IconType;
            PositionX = f.PositionX;
            PositionY = f.PositionY;
            Picture_Id_1 = f.Picture_Id_1;
            Picture_Id_2 = f.Picture_Id_2;
            Picture_Id_3 = f.Picture_Id_3;
            Picture_Id_4 = f.Picture_Id_4;
            Picture_Id_5 = f.Picture_Id_5;
            Picture_Id_6 = f.Picture_Id_6;
            Picture_Id_7 = f.Picture_Id_7;
            Picture_Id_8 = f.Picture_Id_8;
            Picture_Id_9 = f.Picture_Id_9;
            Picture_Id_10 = f.Picture_Id_10;
            // This setter ignores LoadMode: in Indexed mode it calls UpdateIcon here, which may
            // resize the widget before Width and Height are copied.
            UserVariableID = f.UserVariableID;
            // Set last, so the source's size wins over any size UpdateIcon applied.
            Width = f.Width;
            Height = f.Height;
            LoadMode = false;
        }

        /// <summary>
        /// Hidden in the grid until UpdateReadOnly shows it for Indexed mode.
        /// </summary>
        [Category("Element")]
        [Browsable(false)]
        [LDisplayName("pUserVarID"), LDescription("pUserVarID2")]
        public override eUserVarId UserVariableID
        {
            get { return _eUserVarId; }
            set
            {
                // Stored in every mode, but the preview is rebuilt only in Indexed mode, and by
                // calling UpdateIcon directly, so unlike other setters it neither checks LoadMode
                // nor sends the size to LVGL.
                _eUserVarId = value;
                if (_iconType == eIconType.Indexed)
                    if (!Program.IsInDesignMode())
                        UpdateIcon();
            }
        }
    }
}

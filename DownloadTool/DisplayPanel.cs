/*
 * One device screen: the parent of its widgets (ViewElement), its password and its 100 screen
 * texts, and the preview of the LVGL renderer. Only the active screen has its widgets in the
 * renderer; the renderer's frame is painted as the panel's background.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Utils;

namespace DownloadTool
{
    [TypeConverter(typeof(ScreenPropertiesConverter))]
    public class DisplayPanel : UserControl
    {
        /// <summary>The property grid shows the screen's own properties, whatever its filter.</summary>
        private class ScreenPropertiesConverter : TypeConverter
        {
            public override bool GetPropertiesSupported(ITypeDescriptorContext context) { return true; }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                return new PropertyDescriptorCollection(TypeDescriptor.GetProperties(value).Cast<PropertyDescriptor>()
                    .Where(p => p.ComponentType == typeof(DisplayPanel) && p.IsBrowsable).ToArray());
            }
        }

        private Point _dragStart;
        private Point _dragOrigin;
        private bool _dragging = false;

        /// <summary>
        /// Shared by every panel: the renderer's pixels at 2 bytes each (RGB565), for the whole
        /// device screen. For a 480 by 272 screen this would be 480 × 272 × 2 = 261,120 bytes.
        /// FrameReady fills it and FrameToBitmap reads it.
        /// </summary>
        private static readonly byte[] frameBuffer = new byte[MainVar.DevWidth * MainVar.DevHeight * 2];
        /// <summary>
        /// Holds the flush delegate passed to native code so the garbage collector cannot reclaim
        /// it while the renderer still calls it. It also marks that the renderer has started:
        /// InitRenderer and RenderFrame both test it for null.
        /// </summary>
        private static LVGL.FPtr keepAliveFlush = null;
        /// <summary>
        /// The latest converted frame, shared by all panels. RenderFrame hands it to the active
        /// panel as BackgroundImage, and that panel disposes it once a newer frame replaces it.
        /// </summary>
        private static Bitmap frame = null;

        /// <summary>
        /// Slot n-1 backs property Text_n, so Text_1 is index 0 and Text_100 is index 99. Unset
        /// slots stay null.
        /// </summary>
        private readonly string[] _texts = new string[100];
        private readonly List<ViewElement> _widgets = new List<ViewElement>();
        /// <summary>
        /// 40 ms is 25 ticks per second. The Active setter enables the timer only on the active
        /// screen, so inactive panels never drive the renderer.
        /// </summary>
        private readonly Timer _renderTimer = new Timer { Interval = 40 };
        private ushort _screenPassword = 0;
        private bool _active = false;

        public DisplayPanel()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
            BackgroundImageLayout = ImageLayout.Stretch;
            Margin = new Padding(0);
            // Device pixels are scaled by both Zoom and ScreenScale and truncated by the int cast.
            // For example, width 480 with Zoom 1.5 and ScreenScale 1 gives 720 panel pixels.
            // MoveWidget divides by the same product to go back.
            Size = new Size((int)(MainVar.DevWidth * MainVar.Zoom * MainVar.ScreenScale), (int)(MainVar.DevHeight * MainVar.Zoom * MainVar.ScreenScale));
            _renderTimer.Tick += (s, e) => RenderFrame();
            // Widgets are child controls with their own MouseDown handlers, so this handler fires
            // only for clicks on empty panel area.
            MouseDown += (s, e) => SelectScreen();
        }

        /// <summary>Starts the renderer once for the program; its callback copies each frame.</summary>
        public static void InitRenderer()
        {
            // Repeated calls do nothing once the delegate is stored, so every screen may call this
            // freely.
            if (keepAliveFlush != null) return;
            // The local variable keeps the delegate reachable while Init runs. It is stored only
            // after Init returns, so an Init that throws leaves keepAliveFlush null and the next
            // call tries again.
            var flush = new LVGL.FPtr(FrameReady);
            LVGL.Init(flush);
            keepAliveFlush = flush;
        }

        /// <summary>
        /// The renderer's callback. Its int argument is not used here.
        /// </summary>
        private static void FrameReady(int value)
        {
            // Pulls the renderer's pixels into the shared buffer, then makes a fresh Bitmap from
            // them on every call.
            LVGL.Flush(frameBuffer);
            frame = FrameToBitmap(frameBuffer);
        }

        /// <summary>RGB565 little-endian pixels to a 32-bit bitmap.</summary>
        public static Bitmap FrameToBitmap(byte[] rgb565)
        {
            int[] argb = new int[MainVar.DevWidth * MainVar.DevHeight];
            for (int i = 0; i < argb.Length; i++)
            {
                // Low byte first: bytes 0x1F, 0xF8 give c = 0xF81F, which splits into r = 31, g =
                // 0, b = 31.
                int c = rgb565[2 * i] | (rgb565[2 * i + 1] << 8);
                int r = (c >> 11) & 0x1F, g = (c >> 5) & 0x3F, b = c & 0x1F;
                // Each channel is widened to 8 bits by repeating its top bits in the low bits. For
                // r = 31 this is (31 << 3) | (31 >> 2) = 248 | 7 = 255; for r = 16 it is 128 | 4 =
                // 132. Alpha is always 0xFF.
                argb[i] = unchecked((int)0xFF000000) | (((r << 3) | (r >> 2)) << 16) | (((g << 2) | (g >> 4)) << 8) | ((b << 3) | (b >> 2));
            }
            Bitmap bmp = new Bitmap(MainVar.DevWidth, MainVar.DevHeight, PixelFormat.Format32bppArgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            try
            {
                // When rows are packed (stride equals width × 4) a single copy fills the bitmap.
                // Otherwise each row is copied to its own stride offset, so padding bytes are
                // skipped.
                if (data.Stride == bmp.Width * 4) Marshal.Copy(argb, 0, data.Scan0, argb.Length);
                else for (int y = 0; y < bmp.Height; y++) Marshal.Copy(argb, y * bmp.Width, data.Scan0 + y * data.Stride, bmp.Width);
            }
            finally { bmp.UnlockBits(data); }
            return bmp;
        }

        /// <summary>Lets the renderer draw and shows its latest frame.</summary>
        public void RenderFrame()
        {
            // Only the active screen runs the renderer, and nothing happens before InitRenderer
            // has stored the flush delegate.
            if (!_active || keepAliveFlush == null) return;
            LVGL.Process();
            // The reference check skips reassigning the bitmap already shown. Otherwise the panel
            // would repaint, and the old-image disposal would destroy the very image being
            // displayed.
            if (frame != null && !ReferenceEquals(BackgroundImage, frame))
            {
                // The previous background is disposed only after the new one is set, so the panel
                // never paints a disposed image.
                Image old = BackgroundImage;
                BackgroundImage = frame;
                if (old != null) old.Dispose();
            }
        }

        /// <summary>True while this screen's widgets are the renderer's objects. Activating a screen
        /// clears the renderer and creates the objects of its widgets anew.</summary>
        [Browsable(false)]
        public bool Active
        {
            get { return _active; }
            set
            {
                // Work happens only on a false-to-true change. Setting true on an already active
                // screen does not rebuild its objects.
                if (value && !_active)
                {
                    // InitRenderer makes sure the renderer exists. ClearScreen drops the previous
                    // screen's objects, then every widget gets a new renderer object in list
                    // order, so later widgets are drawn on top. Each widget's widjetID is replaced
                    // in the process.
                    _active = true;
                    InitRenderer();
                    LVGL.ClearScreen();
                    foreach (ViewElement el in _widgets) CreateLVGLObject(el);
                }
                // Deactivating only stops the timer. The objects stay in the renderer until
                // another screen's activation clears them, so the widjetIDs of an inactive screen
                // are stale.
                _active = value;
                _renderTimer.Enabled = value;
            }
        }

        /// <summary>
        /// Set true only around the Selected assignments in Widget_MouseDown (when Ctrl is held)
        /// and in Paste, and reset to false right after each.
        /// </summary>
        [Browsable(false)]
        public bool MultiSelect { get; set; }

        /// <summary>
        /// Returns the live list, not a copy. Its order is the drawing order used when the screen
        /// is activated.
        /// </summary>
        [Browsable(false)]
        public List<ViewElement> Widgets { get { return _widgets; } }

        /// <summary>
        /// Each of these filters the widget list by runtime type. They are evaluated lazily, so
        /// every enumeration reflects the list at that moment.
        /// </summary>
        [Browsable(false)] public IEnumerable<ViewButton> ListButton { get { return _widgets.OfType<ViewButton>(); } }
        [Browsable(false)] public IEnumerable<ViewIcon> ListIcon { get { return _widgets.OfType<ViewIcon>(); } }
        [Browsable(false)] public IEnumerable<ViewText> ListText { get { return _widgets.OfType<ViewText>(); } }
        [Browsable(false)] public IEnumerable<ViewSlider> ListSlider { get { return _widgets.OfType<ViewSlider>(); } }
        [Browsable(false)] public IEnumerable<ViewBar> ListBar { get { return _widgets.OfType<ViewBar>(); } }
        [Browsable(false)] public IEnumerable<ViewSwitch> ListSwitch { get { return _widgets.OfType<ViewSwitch>(); } }
        [Browsable(false)] public IEnumerable<ViewImageButton> ListImageButton { get { return _widgets.OfType<ViewImageButton>(); } }
        [Browsable(false)] public IEnumerable<ViewInput> ListInput { get { return _widgets.OfType<ViewInput>(); } }
        [Browsable(false)] public IEnumerable<ViewButtonArray> ListButtonArray { get { return _widgets.OfType<ViewButtonArray>(); } }

        [LCategory("catScreenTabCategoryParameters"), LDisplayName("pScreenPassword"), LDescription("pScreenPasswordDescr")]
        public UInt16 ScreenPassword
        {
            // The setter marks the project changed; Clear bypasses it and resets the field to 0.
            get { return _screenPassword; }
            set { _screenPassword = value; MainVar.SetChanged(true); }
        }

        private void SetText(int index, string value)
        {
            // Index must be 0..99. Every Text_n setter passes n-1 and marks the project changed.
            _texts[index] = value;
            MainVar.SetChanged(true);
        }

        /// <summary>
        /// Text_1 through Text_100 all follow the same pattern: Text_n reads and writes _texts[n -
        /// 1].
        /// </summary>
        [LCategory("catScreenTabCategoryTexts")]
        public String Text_1 { get { return _texts[0]; } set { SetText(0, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_2 { get { return _texts[1]; } set { SetText(1, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_3 { get { return _texts[2]; } set { SetText(2, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_4 { get { return _texts[3]; } set { SetText(3, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_5 { get { return _texts[4]; } set { SetText(4, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_6 { get { return _texts[5]; } set { SetText(5, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_7 { get { return _texts[6]; } set { SetText(6, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_8 { get { return _texts[7]; } set { SetText(7, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_9 { get { return _texts[8]; } set { SetText(8, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_10 { get { return _texts[9]; } set { SetText(9, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_11 { get { return _texts[10]; } set { SetText(10, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_12 { get { return _texts[11]; } set { SetText(11, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_13 { get { return _texts[12]; } set { SetText(12, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_14 { get { return _texts[13]; } set { SetText(13, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_15 { get { return _texts[14]; } set { SetText(14, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_16 { get { return _texts[15]; } set { SetText(15, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_17 { get { return _texts[16]; } set { SetText(16, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_18 { get { return _texts[17]; } set { SetText(17, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_19 { get { return _texts[18]; } set { SetText(18, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_20 { get { return _texts[19]; } set { SetText(19, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_21 { get { return _texts[20]; } set { SetText(20, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_22 { get { return _texts[21]; } set { SetText(21, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_23 { get { return _texts[22]; } set { SetText(22, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_24 { get { return _texts[23]; } set { SetText(23, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_25 { get { return _texts[24]; } set { SetText(24, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_26 { get { return _texts[25]; } set { SetText(25, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_27 { get { return _texts[26]; } set { SetText(26, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_28 { get { return _texts[27]; } set { SetText(27, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_29 { get { return _texts[28]; } set { SetText(28, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_30 { get { return _texts[29]; } set { SetText(29, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_31 { get { return _texts[30]; } set { SetText(30, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_32 { get { return _texts[31]; } set { SetText(31, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_33 { get { return _texts[32]; } set { SetText(32, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_34 { get { return _texts[33]; } set { SetText(33, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_35 { get { return _texts[34]; } set { SetText(34, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_36 { get { return _texts[35]; } set { SetText(35, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_37 { get { return _texts[36]; } set { SetText(36, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_38 { get { return _texts[37]; } set { SetText(37, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_39 { get { return _texts[38]; } set { SetText(38, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_40 { get { return _texts[39]; } set { SetText(39, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_41 { get { return _texts[40]; } set { SetText(40, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_42 { get { return _texts[41]; } set { SetText(41, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_43 { get { return _texts[42]; } set { SetText(42, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_44 { get { return _texts[43]; } set { SetText(43, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_45 { get { return _texts[44]; } set { SetText(44, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_46 { get { return _texts[45]; } set { SetText(45, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_47 { get { return _texts[46]; } set { SetText(46, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_48 { get { return _texts[47]; } set { SetText(47, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_49 { get { return _texts[48]; } set { SetText(48, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_50 { get { return _texts[49]; } set { SetText(49, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_51 { get { return _texts[50]; } set { SetText(50, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_52 { get { return _texts[51]; } set { SetText(51, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_53 { get { return _texts[52]; } set { SetText(52, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_54 { get { return _texts[53]; } set { SetText(53, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_55 { get { return _texts[54]; } set { SetText(54, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_56 { get { return _texts[55]; } set { SetText(55, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_57 { get { return _texts[56]; } set { SetText(56, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_58 { get { return _texts[57]; } set { SetText(57, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_59 { get { return _texts[58]; } set { SetText(58, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_60 { get { return _texts[59]; } set { SetText(59, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_61 { get { return _texts[60]; } set { SetText(60, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_62 { get { return _texts[61]; } set { SetText(61, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_63 { get { return _texts[62]; } set { SetText(62, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_64 { get { return _texts[63]; } set { SetText(63, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_65 { get { return _texts[64]; } set { SetText(64, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_66 { get { return _texts[65]; } set { SetText(65, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_67 { get { return _texts[66]; } set { SetText(66, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_68 { get { return _texts[67]; } set { SetText(67, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_69 { get { return _texts[68]; } set { SetText(68, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_70 { get { return _texts[69]; } set { SetText(69, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_71 { get { return _texts[70]; } set { SetText(70, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_72 { get { return _texts[71]; } set { SetText(71, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_73 { get { return _texts[72]; } set { SetText(72, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_74 { get { return _texts[73]; } set { SetText(73, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_75 { get { return _texts[74]; } set { SetText(74, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_76 { get { return _texts[75]; } set { SetText(75, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_77 { get { return _texts[76]; } set { SetText(76, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_78 { get { return _texts[77]; } set { SetText(77, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_79 { get { return _texts[78]; } set { SetText(78, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_80 { get { return _texts[79]; } set { SetText(79, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_81 { get { return _texts[80]; } set { SetText(80, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_82 { get { return _texts[81]; } set { SetText(81, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_83 { get { return _texts[82]; } set { SetText(82, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_84 { get { return _texts[83]; } set { SetText(83, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_85 { get { return _texts[84]; } set { SetText(84, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_86 { get { return _texts[85]; } set { SetText(85, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_87 { get { return _texts[86]; } set { SetText(86, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_88 { get { return _texts[87]; } set { SetText(87, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_89 { get { return _texts[88]; } set { SetText(88, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_90 { get { return _texts[89]; } set { SetText(89, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_91 { get { return _texts[90]; } set { SetText(90, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_92 { get { return _texts[91]; } set { SetText(91, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_93 { get { return _texts[92]; } set { SetText(92, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_94 { get { return _texts[93]; } set { SetText(93, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_95 { get { return _texts[94]; } set { SetText(94, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_96 { get { return _texts[95]; } set { SetText(95, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_97 { get { return _texts[96]; } set { SetText(96, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_98 { get { return _texts[97]; } set { SetText(97, value); } }

        [LCategory("catScreenTabCategoryTexts")]
        public String Text_99 { get { return _texts[98]; } set { SetText(98, value); } }

        /// <summary>
        /// The last slot, index 99. Any further text would need a larger _texts array.
        /// </summary>
        [LCategory("catScreenTabCategoryTexts")]
        public String Text_100 { get { return _texts[99]; } set { SetText(99, value); } }

        /// <summary>Adds the widget to the screen and, when the screen is active, creates its renderer
        /// object; a widget added while loading is neither selected nor marks the project changed.</summary>
        public ViewElement AddWidjet(WidgetType type, short x, short y, int width, int height, string text, ViewElement el, bool loading)
        {
            // The property assignments below and the renderer object creation run with LoadMode
            // set. It is cleared before the widget is selected.
            el.LoadMode = true;
            el.wType = type;
            el.PositionX = x;
            el.PositionY = y;
            el.Width = width;
            el.Height = height;
            // The widget goes both into the list (the model and drawing order) and into Controls
            // (the clickable overlay). BringToFront puts the newest control on top, matching its
            // place at the end of the list.
            _widgets.Add(el);
            Controls.Add(el);
            el.MouseDown += Widget_MouseDown;
            el.MouseMove += Widget_MouseMove;
            el.MouseUp += Widget_MouseUp;
            el.BringToFront();
            // Only the active screen creates renderer objects now; inactive screens create them
            // when activated. A non-null text overrides el.Text for the renderer.
            if (_active) CreateLVGLObject(el, text);
            el.LoadMode = false;
            // During loading the widget is neither selected nor does it mark the project changed.
            if (!loading)
            {
                el.Selected = true;
                MainVar.SetChanged(true);
            }
            return el;
        }

        private static void CreateLVGLObject(ViewElement el, string text = null)
        {
            // The text falls back from the argument to el.Text to an empty string, so the renderer
            // never receives null. The returned id is kept for later delete and reorder calls.
            el.widjetID = LVGL.CreateObject((int)el.wType, el.PositionX, el.PositionY, el.Width, el.Height, text ?? el.Text ?? "");
            el.UpdateLVGLObject();
        }

        /// <summary>
        /// Builds a new list on each read. Callers can therefore delete or reorder widgets while
        /// looping over it, as DeleteSelected and the move methods do.
        /// </summary>
        [Browsable(false)]
        public List<ViewElement> SelectedElements { get { return _widgets.Where(w => w.Selected).ToList(); } }

        /// <summary>
        /// Null when the panel's parent is not a Device3; every use below checks for that.
        /// </summary>
        private Device3 Device { get { return Parent as Device3; } }

        /// <summary>Clears the selection and shows the screen's own properties.</summary>
        public void SelectScreen()
        {
            foreach (ViewElement el in SelectedElements) el.Selected = false;
            if (Device != null) Device.SelectedElement = null;
            if (Device != null && Device.propertyGrid != null)
            {
                // Clearing the grid first forces it to rebuild even when this panel was already
                // its selected object.
                Device.propertyGrid.SelectedObject = null;
                Device.propertyGrid.SelectedObject = this;
            }
            Focus();
        }

        private void Widget_MouseDown(object sender, MouseEventArgs e)
        {
            ViewElement el = (ViewElement)sender;
            // Ctrl-click on a selected widget deselects it; any other click selects it.
            MultiSelect = (ModifierKeys & Keys.Control) != 0;
            if (MultiSelect && el.Selected) el.Selected = false;
            else el.Selected = true;
            MultiSelect = false;
            // A drag starts only with the left button and only if the widget is still selected
            // after the toggle above.
            if (e.Button != MouseButtons.Left || !el.Selected) return;
            _dragging = true;
            // _dragStart is in the widget's own coordinates and _dragOrigin is the widget's
            // location in the panel at the press.
            _dragStart = e.Location;
            _dragOrigin = el.Location;
        }

        /// <summary>The widget follows the mouse; the point grabbed stays under it.</summary>
        private void Widget_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_dragging) return;
            ViewElement el = (ViewElement)sender;
            // e is relative to the widget, which moves with the mouse, so the offset from the grab
            // point is added each time. Grabbed at (5,5) with the mouse now at (12,5), the widget
            // moves 7 pixels right. The next event at (5,5) moves it no further.
            el.Location = new Point(el.Left + e.X - _dragStart.X, el.Top + e.Y - _dragStart.Y);
        }

        private void Widget_MouseUp(object sender, MouseEventArgs e)
        {
            if (!_dragging) return;
            _dragging = false;
            ViewElement el = (ViewElement)sender;
            // A click without movement leaves the widget's position untouched. Only a real drag
            // calls MoveWidget.
            if (el.Location != _dragOrigin) MoveWidget(el, el.Location);
        }

        /// <summary>Puts the widget at a panel location; the position setters reach the renderer.</summary>
        public void MoveWidget(ViewElement el, Point location)
        {
            // Panel pixels are divided by the same factor the constructor used, then clamped to
            // 0..DevWidth-1 and 0..DevHeight-1. With a factor of 2, X = 101 gives 50.5, which
            // becomes 50; X = -10 gives 0. Only the start point is clamped, not the far edge.
            double zoom = MainVar.Zoom * MainVar.ScreenScale;
            el.PositionX = (short)Math.Max(0, Math.Min(MainVar.DevWidth - 1, location.X / zoom));
            el.PositionY = (short)Math.Max(0, Math.Min(MainVar.DevHeight - 1, location.Y / zoom));
            // Refreshes the grid so it shows the new PositionX and PositionY.
            if (Device != null && Device.propertyGrid != null) Device.propertyGrid.Refresh();
        }

        /// <summary>A new widget of the kind, named as the config loader names them, with the first free number.</summary>
        public ViewElement NewWidget(WidgetType type)
        {
            ViewElement el;
            switch (type)
            {
                case WidgetType.Icon: el = new ViewIcon(); break;
                case WidgetType.Text: el = new ViewText(); break;
                case WidgetType.Button: el = new ViewButton(); break;
                case WidgetType.Slider: el = new ViewSlider(); break;
                case WidgetType.Bar: el = new ViewBar(); break;
                case WidgetType.Switch: el = new ViewSwitch(); break;
                case WidgetType.ImageButton: el = new ViewImageButton(); break;
                case WidgetType.Input: el = new ViewInput(); break;
                case WidgetType.ButtonArray: el = new ViewButtonArray(); break;
                // A type not in this list throws instead of returning a widget.
                default: throw new ArgumentException(type.ToString());
            }
            // Numbering starts at this type's count plus one and rises past any name already
            // taken. With Button_1 and Button_3 present, the count is 2, so 3 is tried, found
            // taken, and Button_4 is used.
            int n = _widgets.Count(w => w.wType == type) + 1;
            while (_widgets.Any(w => w.Name == type + "_" + n)) n++;
            el.wType = type;
            el.Name = type + "_" + n;
            return el;
        }

        /// <summary>Adds a new widget of the kind at the given place and selects it.</summary>
        public ViewElement AddNewWidget(WidgetType type, short x = 10, short y = 10)
        {
            ViewElement el = NewWidget(type);
            // Width and height are the new widget's own values. A null text makes CreateLVGLObject
            // fall back to el.Text.
            return AddWidjet(type, x, y, el.Width, el.Height, null, el, false);
        }

        public void DeleteWidget(ViewElement el)
        {
            // Only the active screen's widgets have live renderer objects to delete.
            if (_active) LVGL.DeleteObject(el.widjetID);
            _widgets.Remove(el);
            Controls.Remove(el);
            // The widget is disposed here, so callers must not use it afterwards.
            el.Dispose();
            MainVar.SetChanged(true);
        }

        public void DeleteSelected()
        {
            // The snapshot from SelectedElements allows deletion inside the loop. SelectScreen
            // then shows the screen's properties, since nothing stays selected.
            foreach (ViewElement el in SelectedElements) DeleteWidget(el);
            SelectScreen();
        }

        /// <summary>Front is the end of the widget list, which the device draws last.</summary>
        public void MoveSelectedToFront()
        {
            // Each selected widget in turn moves to the end of the list, which keeps their
            // relative order. With A,B,C,D and B,C selected, the result is A,D,B,C, mirrored in
            // Controls and the renderer.
            foreach (ViewElement el in SelectedElements)
            {
                _widgets.Remove(el);
                _widgets.Add(el);
                el.BringToFront();
                if (_active) LVGL.ObjMoveForeground(el.widjetID);
            }
            MainVar.SetChanged(true);
        }

        public void MoveSelectedToBack()
        {
            // Each selected widget in turn is inserted at index 0, which reverses their order.
            // With A,B,C,D and B,C selected, the result is C,B,A,D.
            foreach (ViewElement el in SelectedElements)
            {
                _widgets.Remove(el);
                _widgets.Insert(0, el);
                el.SendToBack();
                if (_active) LVGL.ObjMoveBackground(el.widjetID);
            }
            MainVar.SetChanged(true);
        }

        public void CopySelected()
        {
            List<ViewElement> sel = SelectedElements;
            // With nothing selected the clipboard is left as it was.
            if (sel.Count == 0) return;
            // The widgets are stored as a byte array under a private clipboard format name; Paste
            // reads the same format back.
            Clipboard.SetData(MainVar.LeonisClipboardWidjets, new LeonisCopyPaste(sel).toArray());
        }

        public void CutSelected()
        {
            // With nothing selected the copy does nothing, and DeleteSelected only reselects the
            // screen.
            CopySelected();
            DeleteSelected();
        }

        /// <summary>Adds copies of the widgets on the clipboard, each with a new name.</summary>
        public void Paste()
        {
            // The cast yields null when the clipboard holds nothing in this format, which ends the
            // paste.
            byte[] data = Clipboard.GetData(MainVar.LeonisClipboardWidjets) as byte[];
            if (data == null) return;
            List<ViewElement> added = new List<ViewElement>();
            foreach (ViewElement src in LeonisCopyPaste.fromArray(data).list)
                added.Add(AddCopy(src, false));
            // The old selection is cleared first. The pasted widgets are then selected together
            // with MultiSelect on, and the project is marked changed once.
            SelectScreen();
            MultiSelect = true;
            foreach (ViewElement el in added) el.Selected = true;
            MultiSelect = false;
            MainVar.SetChanged(true);
        }

        /// <summary>Adds a new widget that copies src (with its name, or a new one).</summary>
        private ViewElement AddCopy(ViewElement src, bool withName)
        {
            // NewWidget supplies a free name. CopyFrom keeps it when withName is false and takes
            // the source's name when it is true.
            ViewElement el = NewWidget(src.wType);
            el.CopyFrom(src, withName);
            // Position and size are read from el after CopyFrom, so they come from the source
            // widget.
            return AddWidjet(el.wType, el.PositionX, el.PositionY, el.Width, el.Height, null, el, true);
        }

        /// <summary>Takes the password, texts and copies of the widgets of another screen, names included.</summary>
        public void CopyFrom(DisplayPanel from)
        {
            // Clear removes this screen's widgets first. The ScreenPassword setter then marks the
            // project changed.
            Clear();
            ScreenPassword = from.ScreenPassword;
            // All 100 slots are copied, nulls included.
            Array.Copy(from._texts, _texts, _texts.Length);
            foreach (ViewElement src in from._widgets)
                AddCopy(src, true);
            MainVar.SetChanged(true);
        }

        /// <summary>Removes every widget, the texts and the password.</summary>
        public void Clear()
        {
            // ToList takes a snapshot because DeleteWidget removes from _widgets. Each deletion
            // marks the project changed.
            foreach (ViewElement el in _widgets.ToList()) DeleteWidget(el);
            Array.Clear(_texts, 0, _texts.Length);
            // Writes the field directly, so resetting the password does not mark the project
            // changed on its own.
            _screenPassword = 0;
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is released only on explicit disposal; base.Dispose handles the child
            // widget controls.
            if (disposing) _renderTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}

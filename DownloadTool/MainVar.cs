/*
 * Holds the shared static state and helpers of the configuration tool. It gives register start
 * addresses and counts that depend on DevType, default widget colours, and conversions between
 * System.Drawing colours and packed RGB565/RGB232 words. It also covers DPI-scaled font sizes,
 * thread culture setup, reflection over Description and ReadOnly attributes, and 16-bit bit
 * helpers. Most layout properties read the mutable DevType on every access, so assigning DevType
 * at once moves every address and count. The attribute classes resolve descriptions from
 * resources. Each RTDebug struct builds a list of 16-bit words: the command code first, then its
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace DownloadTool
{
    public static class MainVar
    {
        #region Consts
        public const Int32 DevWidth = 320;
        public const Int32 DevHeight = 480;
        /// <summary>
        /// Hex strings in the "0xRRGGBB" form that ColorToHex produces; each mirrors a Color field
        /// in the Default colors region, e.g. "0x2094F0" matches DefButtonColor (0x20, 0x94, 0xF0).
        /// </summary>
        public const String sDefUITextColor = "0x000000";
        public const String sDefButtonTextColor = "0xF8FCF8";
        public const String sDefButtonColor = "0x2094F0";
        public const String sDefButtonColorPressed = "0xF04030";
        public const String sDefSliderColor = "0xC8E0F0";
        public const String sDefSliderIndColor = "0x2094F0";
        public const String sDefSliderKnobColor = "0x2094F0";
        public const String sDefSwitchColorOff = "0xE0E0E0";
        public const String sDefSwitchColorOn = "0x2094F0";
        public const String sDefSwitchKnobColor = "0xF8FCF8";
        public const String sDefWidgetBackgroundColor = "0xF8FCF8";
        public const String sDefWidgetBorderColor = "0xE0E0E0";

        public const string cCategory = "Element";
        public const string cUserVar = "UserVar";
        public const string cVolatile = "volatile";
        public const string cPermanent = "permanent";

        /// <summary>
        /// Command codes numbered 0x00 to 0x0C with no gaps, so a cast to int or UInt16 gives the
        /// word value directly.
        /// </summary>
        public enum BOOTLOADER_AND_APP_DATA_LOADER_COMMANDS : int
        {
            VERIFY_CMD = 0x00,
            ERASE_CMD = 0x01,
            DATA_CMD = 0x02,
            RESET_CONFIGS_CMD = 0x03,
            READ_CMD = 0x04,
            START_CMD = 0x05,
            REBOOT_CMD = 0x06,
            CONFIG_APPLY_CMD = 0x07,
            CONFIG_WRITE_START_CMD = 0x08,
            RESET_CO2_CALIBRATION_CMD = 0x09,
            SET_RTC_CMD = 0x0A,
            SET_RTC_CAL_CMD = 0x0B,
            FLEXIBLE_ERASE_CMD = 0x0C,
        }

		/// <summary>
		/// Command names kept as strings; Eeprom_Clear_Cmd spells the enum member
		/// RESET_CONFIGS_CMD, so StringToEnum can turn that one into the enum value.
		/// </summary>
		public const String Eeprom_Clear_Cmd = "RESET_CONFIGS_CMD";
		public const String Read_Conf_Cmd = "BOOT_READ_DATA_CMD";
		public const String NoNeedWriteFS_Cmd = "NO_NEED_WRITE_FS";

		public const String LeonisClipboardScreen = "Leonis.Clipboard.Screen";
		public const String LeonisClipboardWidjets = "Leonis.Clipboard.Widgets";
		public const UInt16 WR_BOOTLOADER_PASSWORD = 36700;
		public const UInt16 WR_APP_DATALOADER_PASSWORD = 24125;
		public const UInt16 WR_APP_EN_CONFIG_WRITE_PASSWORD = 19324;
		
        #endregion

        #region Fields and properties

		#region russian zoom fix
		/// <summary>
		/// Backing field for Zoom; the setter stores the value and then refreshes ScreenScale from
		/// the current system DPI.
		/// </summary>
		private static float _zoom = 1.0f;
		public static float Zoom
		{
			get
			{
				return _zoom;
			}
			set
			{
				_zoom = value;
				ScreenScale = GetScalingFactor();
			}
		}

		/// <summary>
		/// Computed once when the type initialises and divided into every size FontSize2Pxl
		/// returns.
		/// </summary>
		public static float ScreenScale = GetScalingFactor();
		/// <summary>
		/// Measures the desktop's horizontal DPI relative to 96; 96 DPI gives 1.0 and 144 DPI gives
		/// 1.5.
		/// </summary>
		public static float GetScalingFactor()
		{
			using Graphics g = Graphics.FromHwnd(IntPtr.Zero);
			
			return (float)g.DpiX / 96;
		} 
		#endregion

		/// <summary>
		/// Null until some caller assigns a device to it.
		/// </summary>
		public static Device3 CopyDevice = null;
		
        #region Default colors
        public static Color DefUIBackgroundColor = Color.FromArgb(0xF8, 0xFC, 0xF8);
        public static Color DefUITextColor = Color.FromArgb(0x00, 0x00, 0x00);
        public static Color DefButtonTextColor = Color.FromArgb(0xF8, 0xFC, 0xF8);
        public static Color DefButtonColor = Color.FromArgb(0x20, 0x94, 0xF0);
        public static Color DefButtonColorPressed = Color.FromArgb(0xF0, 0x40, 0x30);
        public static Color DefSliderColor = Color.FromArgb(0xC8, 0xE0, 0xF0);
        public static Color DefSliderIndColor = Color.FromArgb(0x20, 0x94, 0xF0);
        public static Color DefSliderKnobColor = Color.FromArgb(0x20, 0x94, 0xF0);
        public static Color DefSwitchColorOff = Color.FromArgb(0xE0, 0xE0, 0xE0);
        public static Color DefSwitchColorOn = Color.FromArgb(0x20, 0x94, 0xF0);
        public static Color DefSwitchKnobColor = Color.FromArgb(0xF8, 0xFC, 0xF8);
        public static Color DefWidgetBackgroundColor = Color.FromArgb(0xF8, 0xFC, 0xF8);
        public static Color DefWidgetBorderColor = Color.FromArgb(0xE0, 0xE0, 0xE0);
        /// <summary>
        /// Spacing defaults kept as Int16 next to the colours they belong with.
        /// </summary>
        public static Int16 DefWidgetBorderPadding = 8;
        public static Int16 DefButtonArrayBorderPadding = 13;
        public static Int16 DefButtonArrayGap = 8;
        #endregion
        public static UInt16 _hardwareIdMaster = 0xA41;
		public static UInt16 _neededSoftwareIdLeonisMaster = 1;
        public static UInt16 RegAdrConfigProtectionRegister = 10666;
        /// <summary>
        /// Indexed by unit code, with code 0 meaning no unit text; UnitText turns codes outside
        /// 0..9 into an empty string.
        /// </summary>
        public static String[] UnitList = { "", "°C", "A", "mA", "V", "mV", "Ω", "kΩ", "mΩ", "%" };

        /// <summary>
        /// LeonisMaster or Leonis
        /// </summary>
        public static eDevType DevType = eDevType.LeonisMaster;

		/// <summary>
		/// USER_VAR is always sized by the larger LeonisMaster count (100), so it can hold the
		/// variables of either device type.
		/// </summary>
		public static int LeonisMaster_UserVarCnt = 100;
		public static int Leonis_UserVarCnt = 40;

		public static Int16[] USER_VAR = new Int16[LeonisMaster_UserVarCnt];
		/// <summary>
		/// Sized when the type initialises; DevType is already LeonisMaster then, so this gets 100
		/// entries and is not resized when DevType changes.
		/// </summary>
		public static String[] UVNotesDisplayOnly = new String[UserVarCnt];

		/// <summary>
		/// Leonis uses 300, any other DevType uses 500; the sibling properties follow the same
		/// two-way choice.
		/// </summary>
		public static UInt16 DeviceRegStart
        {
            get { return (DevType == eDevType.Leonis ? (UInt16)300 : (UInt16)500); }
        }
        public static UInt16 DeviceRegsCnt
        {
            get { return (DevType == eDevType.Leonis ? (UInt16)19 : (UInt16)50); }
        }

        /// <summary>
        /// On Leonis the WiFi block is the same 300..318 range as the device block; other types put
        /// 65 registers at 64000.
        /// </summary>
        public static UInt16 WifiParamsRegStart
        {
            get { return (DevType == eDevType.Leonis ? (UInt16)300 : (UInt16)64000); }
        }
        public static UInt16 WifiParamsRegsCnt
        {
            get { return (DevType == eDevType.Leonis ? (UInt16)19 : (UInt16)65); }
        }

        /// <summary>
        /// On Leonis the keys start at 319 = 300 + 19, right after the device registers.
        /// </summary>
        public static UInt16 KeysStartReg
        {
            get { return (DevType == eDevType.Leonis ? (UInt16)319 : (UInt16)522); }
        }
        public static UInt16 KeyRegsCnt
        {
            get { return (DevType == eDevType.Leonis ? (UInt16)5 : (UInt16)7); }
        }
        public static UInt16 IconsStartReg
        {
            get { return (DevType == eDevType.Leonis ? (UInt16)374 : (UInt16)599); }
        }
        public static UInt16 IconRegsCnt
        {
            // Leonis gives 13 + 1 = 14 registers; other types give 16.
            get { return (DevType == eDevType.Leonis ? (UInt16)(13 + 1) : (UInt16)16); }
        }

        public static UInt16 TextsStartReg
        {
            get { return (DevType == eDevType.Leonis ? (UInt16)598 : (UInt16)855); }
        }
        public static UInt16 TextRegsCnt
        {
            get { return (DevType == eDevType.Leonis ? (UInt16)(19) : (UInt16)23); }
        }
        public static UInt16 HR_Text1Reg
        {
            get { return (DevType == eDevType.Leonis ? (UInt16)902 : (UInt16)1223); }
        }
        public static UInt16 HR_TextRegsCnt
        {
            get { return (DevType == eDevType.Leonis ? (UInt16)12 : (UInt16)12); }
        }
        public static UInt16 ScreenRegsCnt
        {
            // For Leonis this is 1142 minus KeysStartReg, i.e. 1142 - 319 = 823; other types use a
            // fixed 951.
            get { return (DevType == eDevType.Leonis ? (UInt16)(1142 - KeysStartReg) : (UInt16)951); }
        }

        public static string UnitText(int unitCode)
        {
            try
            {
                // A negative code or a code of 10 or more throws IndexOutOfRange, which the catch
                // turns into "".
                return UnitList[unitCode];
            }
            catch { return ""; }
        }

        /// <summary>
        /// 40 for Leonis, 100 otherwise; the two count fields it reads are public and can be
        /// changed at run time.
        /// </summary>
        public static int UserVarCnt
        {
            get { return (DevType == eDevType.Leonis ? MainVar.Leonis_UserVarCnt : MainVar.LeonisMaster_UserVarCnt); }
        }

        public static int MAX_SCREEN_CNT
        {
            get { return (DevType == eDevType.Leonis ? 5 : 20); }
        }

        /// <summary>
        /// Maps a list index 0..4 to Parity in the order None, Odd, Even, Mark, Space; any other
        /// index falls back to None.
        /// </summary>
        public static System.IO.Ports.Parity int2Parity(int idx)
        {
            switch (idx)
            {

                case 0: { return System.IO.Ports.Parity.None; }
                case 1: { return System.IO.Ports.Parity.Odd; }
                case 2: { return System.IO.Ports.Parity.Even; }
                case 3: { return System.IO.Ports.Parity.Mark; }
                case 4: { return System.IO.Ports.Parity.Space; }
                default: return System.IO.Ports.Parity.None;
            }
        }

        /// <summary>
        /// Index order is One, OnePointFive, Two, which differs from StopBits' own numeric values,
        /// so the switch cannot be replaced by a cast; other indices give StopBits.None.
        /// </summary>
        public static System.IO.Ports.StopBits int2StopBits(int idx)
        {
            switch (idx)
            {

                case 0: { return System.IO.Ports.StopBits.One; }
                case 1: { return System.IO.Ports.StopBits.OnePointFive; }
                case 2: { return System.IO.Ports.StopBits.Two; }
                default: return System.IO.Ports.StopBits.None;
            }
        }

		#endregion

		/// <summary>
		/// Returns true when any part of the rectangle lies inside the control's client area. With
		/// a 100x100 panel, (90,90,20,20) overlaps by 10x10 and gives true; (100,0,10,10) only
		/// touches the edge, intersects to empty and gives false.
		/// </summary>
		public static Boolean isElementWillVisible(System.Windows.Forms.Control pan, Int32 x,
            Int32 y, Int32 width, Int32 height)
        {
            Rectangle rec_el = new Rectangle(x, y, width, height);
            rec_el.Intersect(pan.ClientRectangle);
            return !rec_el.IsEmpty;
        }

        #region Icons

        /// <summary>
        /// While this is null, GetIconImage returns null and GetIconChromaKeyTransparencyFlag
        /// returns false.
        /// </summary>
        public static IconList IconList = null;

        public static System.Drawing.Image GetIconImage(Int32 idx)
        {
            if (IconList != null)
                return IconList.GetImage(idx);
            else return null;
        }

        public static System.Boolean GetIconChromaKeyTransparencyFlag(Int32 idx)
        {
            if (IconList != null)
                return IconList.GetImageChromaKeyTransparencyFlag(idx);
            else return false;
        }

        #endregion

        /// <summary>
        /// Compares after quantising to RGB565, so colours that differ only in dropped low bits
        /// count as equal (e.g. R 0xF8 and 0xFF) and alpha is ignored apart from the Transparent
        /// encoding.
        /// </summary>
        public static Boolean ColorsEqual(Color c1, Color c2)
        {
            return MainVar.Color_to_RGB565(c1) == MainVar.Color_to_RGB565(c2);
        }

        /// <summary>
        /// Drops alpha; (0x20, 0x94, 0xF0) becomes "0x2094F0".
        /// </summary>
        public static String ColorToHex(Color c) => String.Format("0x{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);

        #region Color converting
        /// <summary>
        /// Caches whether GDI+ can open a Graphics on a 16bpp RGB565 bitmap; null means not yet
        /// probed.
        /// </summary>
        private static bool? rgb565Drawable = null;

        /// <summary>
        /// A bitmap to draw an RGB565 image into. libgdiplus (Mono) cannot draw into a 16-bit
        /// RGB565 bitmap; there it is 24-bit, the format in which libgdiplus saves RGB565 bitmaps.
        /// </summary>
        public static Bitmap NewRgb565Bitmap(int width, int height)
        {
            // The probe runs on the first call only: it creates a 1x1 RGB565 bitmap and a Graphics
            // on it, and any exception records false.
            if (rgb565Drawable == null)
            {
                try
                {
                    using (var test = new Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format16bppRgb565))
                    using (Graphics.FromImage(test)) { }
                    rgb565Drawable = true;
                }
                catch { rgb565Drawable = false; }
            }
            // Later calls reuse the cached result, so every bitmap has the same pixel format for
            // the rest of the process.
            return new Bitmap(width, height, rgb565Drawable.Value ? System.Drawing.Imaging.PixelFormat.Format16bppRgb565 : System.Drawing.Imaging.PixelFormat.Format24bppRgb);
        }

        public static UInt16 Color_to_RGB565(Color color)
        {
            // Color.Transparent is encoded as the word 4. Only a colour equal to the named
            // Color.Transparent matches here; an unnamed colour with alpha 0 goes through normal
            // packing. The word 4 is also what opaque (0, 0, 0x20..0x27) packs to.
            if (color == Color.Transparent) return 4;

            return RGB888_to_RGB565(color.ToArgb());
        }

        public static UInt16 RGB888_to_RGB565(Int32 rgb888)
        {
            // Keeps the top 5 bits of red, 6 of green and 5 of blue, and the masks drop alpha. For
            // 0x2094F0: R 0x20>>3 = 4, G 0x94>>2 = 37, B 0xF0>>3 = 30, so (4<<11)|(37<<5)|30 =
            // 0x24BE.
            return (UInt16)((((rgb888 >> 19) & 0x1F) << 11) | (((rgb888 >> 10) & 0x3F) << 5) | (((rgb888 >> 3) & 0x1F)));
        }

        public static Byte Color_to_RGB232(Color color)
        {
            return RGB888_to_RGB232(color.ToArgb());
        }

        public static Byte RGB888_to_RGB232(Int32 rgb888)
        {
            // Packs the top 2 bits of red into bits 5-6, the top 3 of green into bits 2-4 and the
            // top 2 of blue into bits 0-1. For 0x2094F0: R 0, G 0x94>>5 = 4, B 0xF0>>6 = 3, so
            // (4<<2)|3 = 19.
            return (Byte)((((rgb888 >> 22) & 0x03) << 5) | (((rgb888 >> 13) & 0x07) << 2) | (((rgb888 >> 6) & 0x03)));
        }

        public static Color RGB565_to_Color(UInt16 rgb565)
        {
            // Reverses Color_to_RGB565, including the word 4 back to Transparent.
            if (rgb565 == 4) return Color.Transparent;

            // Each field is shifted back to 8 bits with zero low bits: 0x24BE gives r 4<<3 = 0x20,
            // g 37<<2 = 0x94, b 30<<3 = 0xF0, an exact round trip for that colour.
            Int32 r = ((rgb565 >> 11) & 0x1F) << 3;
            Int32 g = ((rgb565 >> 5) & 0x3F) << 2;
            Int32 b = ((rgb565) & 0x1F) << 3;
            return Color.FromArgb(255, r, g, b);
        }

        public static Color RGB232_to_Color(byte rgb232)
        {
            // 127 has all seven used bits set; it returns white instead of the (192, 224, 192) the
            // shifts below would give.
            if (rgb232 == 127) return Color.FromArgb(255, 255, 255);

            // For 19: r = 0, g = (19 & 28)>>2 = 4, then 128, and b = 3<<6 = 192, giving (0, 128,
            // 192).
            Int32 r = rgb232 >> 5;
            r = r << 6;

            Int32 g = (rgb232 & 28) >> 2;
            g = g << 5;

            Int32 b = rgb232 & 3;
            b = b << 6;

            return Color.FromArgb(255, r, g, b);
        }
        #endregion

        /// <summary>
        /// Once a custom font family is loaded, the size is linear in the enum's integer value
        /// (value × 0.62). Otherwise a fixed table is used. Every result is divided by ScreenScale,
        /// so F16 at 144 DPI gives 10.112 / 1.5 ≈ 6.74.
        /// </summary>
        public static float FontSize2Pxl(Utils.eFontSize fs)
        {
            if(txtFontFamily != null)
			{
                return (((int)fs) * 0.62F) / ScreenScale;
            }
            else
			{
                // Read on every call, but only the default branch uses it: 12 × k / ScreenScale.
                float k = Config.Instance.FontCoeff;
                switch (fs)
                {
                    case Utils.eFontSize.F8:
                        {
                            return 4.88F / ScreenScale;
                        }
                    case Utils.eFontSize.F10:
                        {
                            return 6.0F / ScreenScale;
                        }
                    case Utils.eFontSize.F12:
                        {
                            return 7.44F / ScreenScale;
                        }
                    case Utils.eFontSize.F14:
                        {
                            return 8.400001F / ScreenScale;
                        }
                    case Utils.eFontSize.F16:
                        {
                            return 10.112F / ScreenScale;
                        }
                    case Utils.eFontSize.F20:
                        {
                            return 12.280001F / ScreenScale;
                        }
                    case Utils.eFontSize.F24:
                        {
                            return 15.168001F / ScreenScale;
                        }
                    case Utils.eFontSize.F28:
                        {
                            return 17.779999F / ScreenScale;
                        }
                    case Utils.eFontSize.F32:
                        {
                            return 20.16F / ScreenScale;
                        }
                    case Utils.eFontSize.F36:
                        {
                            return 22.68F / ScreenScale;
                        }
                    case Utils.eFontSize.F42:
                        {
                            return 25.20F / ScreenScale;
                        }
                    case Utils.eFontSize.F48:
                        {
                            return 29.04F / ScreenScale;
                        }
                    default:
                        {
                            return 12.0F * k / ScreenScale;
                        }
                }
            }
        }

        /// <summary>
        /// Вытаскивание из Enum его описания
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
		public static string GetEnumDescription(Enum value)
		{
            // Looks up the enum field named by ToString and returns the first
            // DescriptionAttribute's text, so localized subclasses below are resolved through
            // their Description override; with no attribute it returns the member name.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;
            else
                return value.ToString();
		}

		/// <summary>
		/// Changes only the current thread's CurrentUICulture, which drives resource lookups;
		/// number formatting stays as set by SetDecSeparator. A null language is ignored.
		/// </summary>
		public static void SetLanguage(ILanguageTemplate language)
        {
            if (language != null)
            {
                System.Globalization.CultureInfo new_culture =
                    new System.Globalization.CultureInfo(language.Culture);
                System.Threading.Thread.CurrentThread.CurrentUICulture = new_culture;
            }
        }
        public static void SetLanguage(String lang)
        {
            // The lookup key is Config.Instance.ActiveLanguage. If it is not in Languages.List,
            // the config is reset to "en" and the English entry is used; if that is missing too,
            // null is passed and the culture stays as it was.
            ILanguageTemplate new_lang = Languages.List.Find(element => element.ISOCode == Config.Instance.ActiveLanguage);
            if (new_lang == null)
            {
                Config.Instance.ActiveLanguage = "en";
                new_lang = Languages.List.Find(element => element.ISOCode == "en");
            }
            SetLanguage(new_lang);
        }

        public static void SetDecSeparator(string separator)
        {
            // The current culture is cloned to get a writable copy, and only its decimal separator
            // is replaced before it goes back onto the thread.
            System.Globalization.CultureInfo newCulture = 
            (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
            
            newCulture.NumberFormat.NumberDecimalSeparator = separator;

            System.Threading.Thread.CurrentThread.CurrentCulture = newCulture;
        }

        public static String GetUserSuffix(String propetyName)
        {
            try
            {
                // Returns the stored suffix as text, or String.Empty when the key is absent; a
                // null key throws in Hashtable, and the catch turns that into the empty result.
                if(UserSuffixs.ContainsKey(propetyName)) return UserSuffixs[propetyName].ToString();
            }
            catch { }
            return String.Empty;
        }

        public static String SetUserSuffix(String propetyName, String suffix)
        {
            try
            {
                // Inserts a new key or overwrites an existing one; the return value is
                // String.Empty in every case.
                if (UserSuffixs.ContainsKey(propetyName)) UserSuffixs[propetyName] = suffix;
                else
                    UserSuffixs.Add(propetyName, suffix);
            }
            catch { }
            return String.Empty;
        }

		#region Лекции
		/// <summary>
		/// Maps a property name to its suffix for the whole process; GetUserSuffix and
		/// SetUserSuffix are its only readers and writers here.
		/// </summary>
		public static System.Collections.Hashtable UserSuffixs = new System.Collections.Hashtable();
		public static Byte GetBit(UInt16 i, Int32 bitNumber)
		{
			// BitConverter gives the bytes in machine order, so on little-endian hardware bit 0 is
			// the least significant: i = 0x0005, bit 2 gives 1. A bitNumber outside 0..15 makes
			// BitArray.Get throw.
			System.Collections.BitArray ba = new System.Collections.BitArray(BitConverter.GetBytes(i));
			return ba.Get(bitNumber) ? (Byte)1 : (Byte)0;
		}

		public static UInt16 SetBit(UInt16 i, Int32 bitNumber)
		{
			// SetBit(0x0001, 3) = 0x0009; for bitNumber 16..31 the set bit lies above the 16 kept
			// by the cast, so i comes back unchanged.
			Int32 bit = 1 << bitNumber;
			Int32 r = i | bit;
			return (UInt16)r;
		}

		public static UInt16 UnSetBit(UInt16 i, Int32 bitNumber)
		{
			// UnSetBit(0x000F, 1) = 0x000D; the cast keeps the low 16 bits.
			Int32 bit = 1 << bitNumber;
			Int32 r = i & ~bit;
			return (UInt16)r;
		}
		#endregion
		#region ReadOnly
		/// <summary>The private field of an attribute, such as ReadOnlyAttribute's "isReadOnly": .NET
		/// names it so, Mono names it after its property ("&lt;IsReadOnly&gt;k__BackingField").</summary>
		public static FieldInfo AttributeField(Attribute attrib, String name)
		{
			// First tries the name as given, then the compiler backing-field form, e.g.
			// "isReadOnly" becomes "<IsReadOnly>k__BackingField"; returns null when neither
			// exists.
			const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			return attrib.GetType().GetField(name, flags)
				?? attrib.GetType().GetField("<" + Char.ToUpperInvariant(name[0]) + name.Substring(1) + ">k__BackingField", flags);
		}

		public static void SetReadOnly(PropertyDescriptor propDescr, Boolean ro)
		{
			// Writes straight into the ReadOnlyAttribute instance held by the descriptor; if it
			// has none, or the field cannot be found, nothing changes.
			ReadOnlyAttribute attrib = propDescr.Attributes[typeof(ReadOnlyAttribute)] as ReadOnlyAttribute;
			if (attrib != null)
			{
				FieldInfo fld = AttributeField(attrib, "isReadOnly");
				if (fld != null)
					fld.SetValue(attrib, ro);
			}
		}
		#endregion
		#region Description
		public static string GetDescription(Device3 dev, String propName)
		{
			try
			{
				// Uses the runtime type of dev, so properties of derived types are found. A
				// missing property gives null, and a null dev throws; the catch turns both into
				// String.Empty.
				PropertyInfo pi = dev.GetType().GetProperty(propName);
				if (Attribute.IsDefined(pi, typeof(DescriptionAttribute)))
				{
					DescriptionAttribute attrib = Attribute.GetCustomAttribute(pi,
						typeof(DescriptionAttribute)) as DescriptionAttribute;
					return (attrib == null) ? string.Empty : attrib.Description;
				}
				else
					return string.Empty;
			}
			catch { return string.Empty; }
		}
		#endregion

		#region Custom fonts, statick(or not),dinnamic
		/// <summary>
		/// The font collection and family loaded by LoadFontFromFile; txtFontFamily staying null
		/// makes FontSize2Pxl use its fixed table.
		/// </summary>
		public static System.Drawing.Text.PrivateFontCollection CustomFonts
			= new System.Drawing.Text.PrivateFontCollection();

		public static FontFamily txtFontFamily = null;

		public static void LoadCustomFont()
		{
			try
			{
			}
			catch { }
		}

		public static void LoadFontFromFile()
		{
			using (System.Windows.Forms.OpenFileDialog OFD = new System.Windows.Forms.OpenFileDialog())
			{
				OFD.Filter = "TTF Font file (*.ttf)|*.ttf|" + Properties.Resources.cAllFiles + " (*.*)|*.*";

				if (OFD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					try
					{
						// The new collection is built before the old one is disposed, and the old
						// one is disposed only after the first family has been read. If loading
						// fails, the exception text is shown, txtFontFamily keeps its old family
						// and the old collection stays undisposed.
						var oldFonts = CustomFonts;
						CustomFonts = new System.Drawing.Text.PrivateFontCollection();
						CustomFonts.AddFontFile(OFD.FileName);
						txtFontFamily = CustomFonts.Families[0];
						oldFonts.Dispose();
					}
					catch (Exception ex)
					{
						System.Windows.Forms.MessageBox.Show(null, ex.Message, "Exception",
							   System.Windows.Forms.MessageBoxButtons.OK,
							   System.Windows.Forms.MessageBoxIcon.Hand);
					}
				}
			}
		}
		#endregion

		#region Feture request

		/// <summary>
		/// Enum.Parse is case-sensitive, also accepts numeric strings, and throws for names that
		/// are not members.
		/// </summary>
		public static T StringToEnum<T>(string name)
		{
			return (T)Enum.Parse(typeof(T), name);
		}
		/// <summary>
		/// Extension form of GetEnumDescription with the same lookup and fallback.
		/// </summary>
		public static string ToDescriptionString(this Enum value)
		{
			FieldInfo fi = value.GetType().GetField(value.ToString());
			DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (attributes != null && attributes.Length > 0)
				return attributes[0].Description;
			else
				return value.ToString();
		}
		#endregion

		public static void SetChanged(bool state = true)
		{
			// The changed flag is kept on the first screen only, and only when one exists; the
			// main form, when present, then refreshes its used-config-storage display.
			if (Device3.Screens.Count > 0 && Device3.Screens[0] != null) Device3.Screens[0].Changed = state;
			if (MainForm.MainF != null) MainForm.MainF.Device_UpdateUsedConfigStorage();
		}
    }

    /// <summary>
    /// Resolves its text on every read through a ResourceManager for resourceType, so the current
    /// UI culture from SetLanguage picks the language. A missing or empty entry shows as "[[key]]".
    /// </summary>
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly String _resourceKey;
        private readonly ResourceManager _resource;
        public LocalizedDescriptionAttribute(String resourceKey, Type resourceType)
        {
            _resource = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        public override String Description
        {
            get
            {
                String displayName = _resource.GetString(_resourceKey);
                return String.IsNullOrEmpty(displayName) ? String.Format("[[{0}]]", _resourceKey) : displayName;
            }
        }
    }

	public static class EnumExtensions
	{
		/// <summary>
		/// An extension method that retrieves the description 
		/// applied to an `Enum` value.
		/// </summary>
		public static string GetDescription(this Enum enumValue)
		{
			FieldInfo fi = enumValue.GetType().GetField(enumValue.ToString());
			DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (attributes != null && attributes.Length > 0)
				return attributes[0].Description;
			else
				return enumValue.ToString();
		}
	}

	/// <summary>
	/// The base Description holds the resource key given to the constructor. Setting
	/// NameResourceType looks up a public static property of that name on the resource type, and
	/// Description then returns that property's value.
	/// </summary>
	public class LocalizedEnumAttribute : DescriptionAttribute
	{
		private PropertyInfo _nameProperty;
		private Type _resourceType;


		public LocalizedEnumAttribute(string displayNameKey)
			: base(displayNameKey)
		{

		}

		public Type NameResourceType
		{
			get { return _resourceType; }
			set
			{
				_resourceType = value;

				// On the first assignment _nameProperty is still null, so Description here yields
				// the constructor key.
				_nameProperty = _resourceType.GetProperty(Description, BindingFlags.Static | BindingFlags.Public);
			}
		}

		public override string Description
		{
			get
			{

				// Until NameResourceType is set, or when no such property exists, the raw key is
				// returned.
				if (_nameProperty == null)
				{
					return base.Description;
				}

				// The property is static, so the target passed to GetValue is ignored.
				return (string)_nameProperty.GetValue(_nameProperty.DeclaringType, null);
			}
		}
	}

	public static class EnumExtender
	{
		public static string GetLocalizedDescription(this Enum @enum)
		{
			// A null enum gives null instead of throwing; otherwise it uses the same field lookup
			// and fallback to the member name as GetEnumDescription.
			if (@enum == null)
				return null;

			string description = @enum.ToString();

			var fieldInfo = @enum.GetType().GetField(description);

			var attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

			if (attributes.Any())
				return attributes[0].Description;

			return description;
		}
	}

	#region Logic Scheme RTDebug
	/// <summary>
	/// Each RTDebug struct fills dataToSend with the command code word followed by its arguments in
	/// constructor order; a default-constructed instance has dataToSend null, because only the
	/// constructors fill it.
	/// </summary>
	public struct LogicSchemeRTDebugCreateBlock
	{
		public List<UInt16> dataToSend;
		public LogicSchemeRTDebugCreateBlock(UInt16 blockID, UInt16 blockType, UInt16 X, UInt16 Y)
		{
			dataToSend = new List<UInt16>();
			dataToSend.Add((UInt16)eLogicSchemeRTDebugCMD.CMD_CREATE_BLOCK);
			dataToSend.Add(blockID);
			dataToSend.Add(blockType);
			dataToSend.Add(X);
			dataToSend.Add(Y);
		}
	}

	public struct LogicSchemeRTDebugDeleteBlock
	{
		public List<UInt16> dataToSend;
		public LogicSchemeRTDebugDeleteBlock(UInt16 blockID)
		{
			dataToSend = new List<UInt16>();
			dataToSend.Add((UInt16)eLogicSchemeRTDebugCMD.CMD_DELETE_BLOCK);
			dataToSend.Add(blockID);
		}
	}

	public struct LogicSchemeRTDebugChangeBlockXY
	{
		public List<UInt16> dataToSend;
		public LogicSchemeRTDebugChangeBlockXY( UInt16 blockID, UInt16 X, UInt16 Y)
		{
			dataToSend = new List<UInt16>();
			dataToSend.Add((UInt16)eLogicSchemeRTDebugCMD.CMD_CHANGE_BLOCK_XY);
			dataToSend.Add(blockID);
			dataToSend.Add(X);
			dataToSend.Add(Y);
		}
	}

	public struct LogicSchemeRTDebugChangeBlockTitle
	{
		public List<UInt16> dataToSend;
		public LogicSchemeRTDebugChangeBlockTitle(UInt16 blockID, UInt16[] str_value)
		{
			dataToSend = new List<UInt16>();
			dataToSend.Add((UInt16)eLogicSchemeRTDebugCMD.CMD_CHANGE_BLOCK_TITLE);
			dataToSend.Add(blockID);
			// Three zero words follow the ID, so the title words start at index 5, the same offset
			// at which ChangeBlockParam puts its value.
			dataToSend.Add(0);
			dataToSend.Add(0);
			dataToSend.Add(0);
			dataToSend.AddRange(str_value);
		}
	}

	public struct LogicSchemeRTDebugCreateConnection
	{
		public List<UInt16> dataToSend;
		public LogicSchemeRTDebugCreateConnection(UInt16 FromBlockID, UInt16 FromConnectorIndex, UInt16 ToBlockID, UInt16 ToConnectorIndex)
		{
			dataToSend = new List<UInt16>();
			dataToSend.Add((UInt16)eLogicSchemeRTDebugCMD.CMD_CREATE_LINK);
			dataToSend.Add(FromBlockID);
			dataToSend.Add(FromConnectorIndex);
			dataToSend.Add(ToBlockID);
			dataToSend.Add(ToConnectorIndex);
		}
	}

	public struct LogicSchemeRTDebugDeleteConnection
	{
		public List<UInt16> dataToSend;
		public LogicSchemeRTDebugDeleteConnection(UInt16 FromBlockID, UInt16 FromConnectorIndex, UInt16 ToBlockID, UInt16 ToConnectorIndex)
		{
			dataToSend = new List<UInt16>();
			dataToSend.Add((UInt16)eLogicSchemeRTDebugCMD.CMD_DELETE_LINK);
			dataToSend.Add(FromBlockID);
			dataToSend.Add(FromConnectorIndex);
			dataToSend.Add(ToBlockID);
			dataToSend.Add(ToConnectorIndex);
		}
	}

	public struct LogicSchemeRTDebugCreateScheme
	{
		public List<UInt16> dataToSend;
		public LogicSchemeRTDebugCreateScheme(UInt16 SchemeID)
		{
			dataToSend = new List<UInt16>();
			dataToSend.Add((UInt16)eLogicSchemeRTDebugCMD.CMD_CREATE_SCHEME);
			dataToSend.Add(SchemeID);
		}
	}

	public struct LogicSchemeRTDebugChangeSchemeTitle
	{
		public List<UInt16> dataToSend;
		public LogicSchemeRTDebugChangeSchemeTitle(UInt16 SchemeID, UInt16[] str_value)
		{
			dataToSend = new List<UInt16>();
			dataToSend.Add((UInt16)eLogicSchemeRTDebugCMD.CMD_CHANGE_SCHEME_TITLE);
			dataToSend.Add(SchemeID);
			// Same layout as the block title: code, ID, three zero words, then the title words.
			dataToSend.Add(0);
			dataToSend.Add(0);
			dataToSend.Add(0);
			dataToSend.AddRange(str_value);
		}
	}

	public struct LogicSchemeRTDebugDeleteScheme
	{
		public List<UInt16> dataToSend;
		public LogicSchemeRTDebugDeleteScheme(UInt16 SchemeID)
		{
			dataToSend = new List<UInt16>();
			dataToSend.Add((UInt16)eLogicSchemeRTDebugCMD.CMD_DELETE_SCHEME);
			dataToSend.Add(SchemeID);
		}
	}

	public struct LogicSchemeRTDebugChangeBlockParam
	{
		public List<UInt16> dataToSend;
		public LogicSchemeRTDebugChangeBlockParam(UInt16 blockID, UInt16 parameterType, UInt16 parameterIndex, UInt16[] parameter_value)
		{
			dataToSend = new List<UInt16>();
			dataToSend.Add((UInt16)eLogicSchemeRTDebugCMD.CMD_CHANGE_PARAM);
			dataToSend.Add(blockID);
			dataToSend.Add(parameterType);
			dataToSend.Add(parameterIndex);
			// One padding word after type and index puts the parameter value at index 5, matching
			// the title commands.
			dataToSend.Add(0);
			dataToSend.AddRange(parameter_value);

		}

	}

	public struct LogicSchemeRTDebugSaveConfig
	{
		public List<UInt16> dataToSend;
		/// <summary>
		/// dummy is not used; the list holds only the command code.
		/// </summary>
		public LogicSchemeRTDebugSaveConfig(UInt16 dummy)
		{
			dataToSend = new List<UInt16>();
			dataToSend.Add((UInt16)eLogicSchemeRTDebugCMD.CMD_SAVE_CONFIG);
		}

	}

	public struct LogicSchemeRTDebugChangeActiveScheme
	{
		public List<UInt16> dataToSend;
		public LogicSchemeRTDebugChangeActiveScheme(UInt16 SchemeID)
		{
			dataToSend = new List<UInt16>();
			dataToSend.Add((UInt16)eLogicSchemeRTDebugCMD.CMD_CHANGE_ACTVE_SCHEME);
			dataToSend.Add(SchemeID);
		}

	}
	#endregion

	// Custom attribute for Device properties
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class DeviceAttribute : Attribute { }

	// Custom attribute for Screen properties
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
	public class ScreenParameterAttribute : Attribute {}
}

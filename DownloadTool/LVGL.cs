/*
 * Declares managed entry points into the native LVGL build in custom_lvgl_app.dll, plus thin
 * wrappers that convert .NET types before calling them. Callers start with Init, which registers a
 * callback and sets the screen background. They then create objects, and the integer id each one
 * returns is passed to every later change, move or delete call. Screens use IntPtr handles instead
 * of ids. Colours cross the boundary as 16-bit values produced by MainVar, with Color.Transparent
 * sent as a separate sentinel. Text goes either as UTF-8 bytes or as ANSI strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
namespace DownloadTool
{
    public static class LVGL
    {
        /// <summary>
        /// Sentinel passed to the native colour setters in place of a converted colour when the
        /// caller gives Color.Transparent.
        /// </summary>
        private const ushort ColorTransparent = 4;
        /// <summary>
        /// In RGB565, setting all bits (5 red, 6 green and 5 blue bits at maximum) gives white.
        /// Init uses this value for the screen background.
        /// </summary>
        private const ushort ColorWhite = 0xFFFF;

        /// <summary>
        /// Every import uses StdCall, and the DLL is loaded on the first call. The EntryPoint
        /// string must match the exported name exactly, while the managed method name may differ.
        /// </summary>
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_init", CallingConvention = CallingConvention.StdCall)]
        public static extern void LVGL_init(FPtr cb);

        /// <summary>
        /// The managed name Process maps to the export spelled LVGL_proccess. Changing that string
        /// breaks the lookup with EntryPointNotFoundException on the first call.
        /// </summary>
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_proccess", CallingConvention = CallingConvention.StdCall)]
        public static extern void Process();

        /// <summary>
        /// The array is passed as a pointer to its first element without its length, so its size
        /// must match what the native side reads or writes.
        /// </summary>
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_Flush", CallingConvention = CallingConvention.StdCall)]
        public static extern void Flush(byte[] buf);

        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_SendMouseEvent", CallingConvention = CallingConvention.StdCall)]
        public static extern void SendMouseEvent(int x, int y, int m_event);

        /// <summary>
        /// Returns the integer id that identifies the new object in every later call taking obj_id.
        /// The text is marshalled as an ANSI C string.
        /// </summary>
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_CreateObject", CallingConvention = CallingConvention.StdCall)]
        public static extern int CreateObject(int w_type, int x, int y, int width, int height,
            [MarshalAs(UnmanagedType.LPStr)] string txt);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_DeleteObject", CallingConvention = CallingConvention.StdCall)]
        public static extern void DeleteObject(int obj_id);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ClearScreen", CallingConvention = CallingConvention.StdCall)]
        public static extern void ClearScreen();
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeObjectPosition", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeObjectPosition(int obj_id, int x, int y);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeObjectSize", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeObjectSize(int obj_id, int width, int height);
        /// <summary>
        /// ChangeTexStr and ChangeTextArr bind the same export. The string form is converted to the
        /// ANSI code page, while the byte-array form passes its bytes unchanged; ChangeText relies
        /// on the latter to send UTF-8.
        /// </summary>
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeText", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeTexStr(int obj_id, [MarshalAs(UnmanagedType.LPStr)] string txt);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeText", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeTextArr(int obj_id, byte[] txtarr);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeTextColor", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeTextColor(int obj_id, ushort color);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeButtonArrayColor", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeButtonArrayColor(int obj_id, ushort color);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeBgColor", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeBgColor(int obj_id, ushort color);
        /// <summary>
        /// objectPart takes an lvgl_Object_Part value cast to int; the public wrappers below do
        /// that cast.
        /// </summary>
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeObjectPartColor", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeObjectPartColor(int obj_id, ushort color, int objectPart);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeObjectBorderColor", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeObjectBorderColor(int obj_id, ushort color, int objectPart);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeObjectBorderPadding", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeObjectBorderPadding(int obj_id, short padding);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeObjectGap", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeObjectGap(int obj_id, short gap);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeShadowWidth", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeShadowWidth(int obj_id, int  w);

        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeTextAlignment", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeTextAlignment(int obj_id, byte align);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ChangeFontSize", CallingConvention = CallingConvention.StdCall)]
        public static extern void ChangeFontSize(int obj_id, byte fontSize);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_SetIconFromFile", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetIconFromFile(int obj_id, [MarshalAs(UnmanagedType.LPStr)] string filename);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_SetRange", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetRange(int obj_id, int  minValue, int maxValue, int stepSize);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_SetModeVertical", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetModeVertical(int obj_id, int  mode);
        /// <summary>
        /// The export is named LVLG_Get_Palette_Color. The overload further down that takes an
        /// lvgl_Palette calls this one.
        /// </summary>
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVLG_Get_Palette_Color", CallingConvention = CallingConvention.StdCall)]
        public static extern ushort Get_Palette_Color(int palette);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ObjSetState", CallingConvention = CallingConvention.StdCall)]
        public static extern void ObjSetState(int obj_id, int state);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_SetToggleMode", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetToggleMode(int obj_id, int mode);


        /// <summary>
        /// Results come back through the ref parameters, height first and then width. Whatever
        /// values they hold are also passed in.
        /// </summary>
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_GetTextSize", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetTextSize([MarshalAs(UnmanagedType.LPStr)] string txt, byte fontSize, ref short height, ref short width);

        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_GetTextSize2", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetTextSize2([MarshalAs(UnmanagedType.LPStr)] string txt, byte fontSize, ref short height, ref short width);
        /// <summary>
        /// Native code writes the formatted text into str. The CustomFormat wrapper below supplies
        /// a 100-byte buffer for it.
        /// </summary>
        [DllImport("custom_lvgl_app.dll", EntryPoint = "CustomFormat", CallingConvention = CallingConvention.StdCall)]
        public static extern void CustomFormat(byte[] customFmt, float val, byte[] str);

        //------ update screen----------------------
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ObjMoveForeground", CallingConvention = CallingConvention.StdCall)]
        public static extern void ObjMoveForeground(int obj_id);

        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ObjMoveBackground", CallingConvention = CallingConvention.StdCall)]
        public static extern void ObjMoveBackground(int obj_id);       
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ObjMoveToIndex", CallingConvention = CallingConvention.StdCall)]
        public static extern void ObjMoveToIndex(int obj_id, int idx);

        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ObjSwap", CallingConvention = CallingConvention.StdCall)]
        public static extern void ObjSwap(int obj_id1,int obj_id2);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_ObjSetParent", CallingConvention = CallingConvention.StdCall)]
        public static extern void ObjSetParent(int obj_id, int newparent_id);


        //-------- multi Screen Support----------------
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_SetScreenBgColor", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetScreenBgColor( ushort color);
        /// <summary>
        /// Screens are identified by native IntPtr handles, not by the integer ids used for
        /// objects.
        /// </summary>
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_CreateScreen", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CreateScreen();
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_DeleteScreen", CallingConvention = CallingConvention.StdCall)]
        public static extern void DeleteScreen(IntPtr scr);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_SetActiveScreen", CallingConvention = CallingConvention.StdCall)]
        public static extern void SetActiveScreen(IntPtr scr);
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_GetActiveScreen", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetActiveScreen();
        [DllImport("custom_lvgl_app.dll", EntryPoint = "LVGL_GetScreens", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern List<IntPtr> GetScreens();
        /// <summary>
        /// Callback type for LVGL_init. If the native side keeps the pointer after the call, the
        /// caller must keep the delegate referenced. The marshaller only keeps it alive for the
        /// duration of the call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void FPtr(int value);


        /// <summary>
        /// Bit flags that can be OR-ed together; for example, CHECKED | PRESSED = 0x0021. ANY sets
        /// all 16 low bits.
        /// </summary>
        public enum lvgl_State
        {
            LV_STATE_DEFAULT = 0X0000,
            LV_STATE_CHECKED = 0x0001,
            LV_STATE_FOCUSED = 0x0002,
            LV_STATE_FOCUS_KEY = 0x0004,
            LV_STATE_EDITED = 0x0008,
            LV_STATE_HOVERED = 0x0010,
            LV_STATE_PRESSED = 0x0020,
            LV_STATE_SCROLLED = 0x0040,
            LV_STATE_DISABLED = 0x0080,
            LV_STATE_USER_1 = 0x1000,
            LV_STATE_USER_2 = 0x2000,
            LV_STATE_USER_3 = 0x4000,
            LV_STATE_USER_4 = 0x8000,
            LV_STATE_ANY = 0xFFFF,
        }
        /// <summary>
        /// Values follow declaration order, from DEFAULT = 0 to OUT_RIGHT_BOTTOM = 21.
        /// </summary>
        public enum lvgl_Align
        {
            LV_ALIGN_DEFAULT,
            LV_ALIGN_TOP_LEFT,
            LV_ALIGN_TOP_MID,
            LV_ALIGN_TOP_RIGHT,
            LV_ALIGN_BOTTOM_LEFT,
            LV_ALIGN_BOTTOM_MID,
            LV_ALIGN_BOTTOM_RIGHT,
            LV_ALIGN_LEFT_MID,
            LV_ALIGN_RIGHT_MID,
            LV_ALIGN_CENTER,
            LV_ALIGN_OUT_TOP_LEFT,
            LV_ALIGN_OUT_TOP_MID,
            LV_ALIGN_OUT_TOP_RIGHT,
            LV_ALIGN_OUT_BOTTOM_LEFT,
            LV_ALIGN_OUT_BOTTOM_MID,
            LV_ALIGN_OUT_BOTTOM_RIGHT,
            LV_ALIGN_OUT_LEFT_TOP,
            LV_ALIGN_OUT_LEFT_MID,
            LV_ALIGN_OUT_LEFT_BOTTOM,
            LV_ALIGN_OUT_RIGHT_TOP,
            LV_ALIGN_OUT_RIGHT_MID,
            LV_ALIGN_OUT_RIGHT_BOTTOM
        }

        /// <summary>
        /// Part values sit in bits 16 to 19, above the 16 state bits. A part and a state can
        /// therefore be OR-ed into one selector without overlapping, for example KNOB | PRESSED =
        /// 0x030020.
        /// </summary>
        public enum lvgl_Object_Part
        {
            LV_PART_MAIN = 0x00000,
            LV_PART_SCROLLBAR = 0x010000,
            LV_PART_INDICATOR = 0x020000,
            LV_PART_KNOB = 0x030000,
            LV_PART_SELECTED = 0x040000,
            LV_PART_ITEMS = 0x050000,
            LV_PART_TICKS = 0x060000,
            LV_PART_CURSOR = 0x070000,
            LV_PART_CUSTOM_FIRST = 0x080000,
            LV_PART_ANY = 0x0F0000,
        }

        /// <summary>
        /// Values run consecutively from RED = 0 to GREY = 18. _LV_PALETTE_LAST = 19 is the count,
        /// and NONE is set apart at 0xFF.
        /// </summary>
        public enum lvgl_Palette
        {
            LV_PALETTE_RED,
            LV_PALETTE_PINK,
            LV_PALETTE_PURPLE,
            LV_PALETTE_DEEP_PURPLE,
            LV_PALETTE_INDIGO,
            LV_PALETTE_BLUE,
            LV_PALETTE_LIGHT_BLUE,
            LV_PALETTE_CYAN,
            LV_PALETTE_TEAL,
            LV_PALETTE_GREEN,
            LV_PALETTE_LIGHT_GREEN,
            LV_PALETTE_LIME,
            LV_PALETTE_YELLOW,
            LV_PALETTE_AMBER,
            LV_PALETTE_ORANGE,
            LV_PALETTE_DEEP_ORANGE,
            LV_PALETTE_BROWN,
            LV_PALETTE_BLUE_GREY,
            LV_PALETTE_GREY,
            _LV_PALETTE_LAST,
            LV_PALETTE_NONE = 0xFF, /**< Indicate no palette effect*/
        }

        /// <summary>
        /// Casting the enum to int selects the native import, not this overload. The 16-bit result
        /// is turned into a Color by MainVar.RGB565_to_Color.
        /// </summary>
        public static System.Drawing.Color Get_Palette_Color(LVGL.lvgl_Palette p) { return MainVar.RGB565_to_Color(LVGL.Get_Palette_Color((int)p)); }
        /// <summary>
        /// AUTO is 0 and the others follow as 1 to 3. These values reach ChangeTextAlignment as a
        /// byte.
        /// </summary>
        public enum lvgl_Txt_Align
        {
           LV_TEXT_ALIGN_AUTO =0,
           LV_TEXT_ALIGN_LEFT,
           LV_TEXT_ALIGN_CENTER,
           LV_TEXT_ALIGN_RIGHT
        }

        /// <summary>
        /// Any alignment other than Left, Center or Right maps to AUTO (0).
        /// </summary>
        public static byte AlignTxt2Lvgl(Utils.eAlignment al)
        {
            switch (al)
            {
                case Utils.eAlignment.Left: return (byte)LVGL.lvgl_Txt_Align.LV_TEXT_ALIGN_LEFT;
                case Utils.eAlignment.Center: return (byte)LVGL.lvgl_Txt_Align.LV_TEXT_ALIGN_CENTER;
                case Utils.eAlignment.Right: return (byte)LVGL.lvgl_Txt_Align.LV_TEXT_ALIGN_RIGHT;
                default: return (byte)LVGL.lvgl_Txt_Align.LV_TEXT_ALIGN_AUTO;
            }
        }

        /// <summary>
        /// Maps each enum member to its point size. Any value not listed falls back to 16.
        /// </summary>
        public static byte FontSize2Lvgl(Utils.eFontSize fs)
        {
            switch (fs)
            {
                case Utils.eFontSize.F8: return 8;
                case Utils.eFontSize.F10: return 10;
                case Utils.eFontSize.F12: return 12;
                case Utils.eFontSize.F14: return 14;
                case Utils.eFontSize.F16: return 16;
                case Utils.eFontSize.F20: return 20;
                case Utils.eFontSize.F24: return 24;
                case Utils.eFontSize.F28: return 28;
                case Utils.eFontSize.F32: return 32;
                case Utils.eFontSize.F36: return 36;
                case Utils.eFontSize.F42: return 42;
                case Utils.eFontSize.F48: return 48;
                default: return 16;
            }
        }

        /// <summary>
        /// Only Color.Transparent itself takes the sentinel branch. System.Drawing.Color equality
        /// also compares the known-colour identity, so a colour built with FromArgb and alpha 0
        /// goes through the normal conversion.
        /// </summary>
        public static void ChangeTextColor(int obj_id,System.Drawing.Color color)
        {
            if (color== System.Drawing.Color.Transparent) LVGL.ChangeTextColor(obj_id, ColorTransparent);
            else LVGL.ChangeTextColor(obj_id, MainVar.Color_to_RGB565(color));
        }

        /// <summary>
        /// Both calls resolve to the ushort import, because the colour argument is a ushort, so
        /// this overload does not call itself.
        /// </summary>
        public static void ChangeButtonArrayColor(int obj_id, System.Drawing.Color color)
        {
            if (color == System.Drawing.Color.Transparent) ChangeButtonArrayColor(obj_id, ColorTransparent);
            else ChangeButtonArrayColor(obj_id,MainVar.Color_to_RGB565(color));
        }
        public static void ChangeBgColor(int obj_id, System.Drawing.Color color)
        {
            if (color == System.Drawing.Color.Transparent) LVGL.ChangeBgColor(obj_id, ColorTransparent);
            else LVGL.ChangeBgColor(obj_id, MainVar.Color_to_RGB565(color));
        }
        /// <summary>
        /// This method and ChangeObjectBorderColor have no Transparent check, so every colour goes
        /// through the RGB565 conversion.
        /// </summary>
        public static void ChangeObjectPartColor(int obj_id, System.Drawing.Color color, lvgl_Object_Part objectPart)
        {
            LVGL.ChangeObjectPartColor(obj_id, MainVar.Color_to_RGB565(color),(int) objectPart);
        }
        public static void ChangeObjectBorderColor(int obj_id, System.Drawing.Color color, lvgl_Object_Part objectPart)
        {
            LVGL.ChangeObjectBorderColor(obj_id, MainVar.Color_to_RGB565(color), (int)objectPart);
        }

        /// <summary>
        /// Encodes the text as UTF-8 and passes the raw bytes. Characters are therefore sent as
        /// UTF-8 instead of being converted to the ANSI code page as ChangeTexStr would do.
        /// </summary>
        public static  void  ChangeText(int obj_id, string txt)
        {
            System.Text.UTF8Encoding utf8 = new UTF8Encoding();
            byte[] ba = utf8.GetBytes(txt + "\0");
            LVGL.ChangeTextArr(obj_id, ba);
        }

        /// <summary>
        /// The native call fills a fixed 100-byte buffer. Decoding all 100 bytes leaves NUL
        /// characters for the unused tail, which Trim removes, so 4 bytes of text become a
        /// 4-character string.
        /// </summary>
        public static string CustomFormat(string customFmt, float val)
        {
            System.Text.UTF8Encoding utf8 = new UTF8Encoding();
            byte[] fmt = utf8.GetBytes(customFmt + "\0");
            byte[] txtarr = new byte[100];
            LVGL.CustomFormat(fmt, val, txtarr);
            return utf8.GetString(txtarr).Trim(new char[] {'\0'});
        }
        /// <summary>
        /// A null callback returns at once, so neither initialisation nor the background colour
        /// happens. Otherwise initialisation always runs before SetScreenBgColor.
        /// </summary>
        public static  void Init(FPtr cb)
        {
            if (cb == null) return;

            LVGL.LVGL_init(cb);
            LVGL.SetScreenBgColor(ColorWhite);
        }

        
    }
}

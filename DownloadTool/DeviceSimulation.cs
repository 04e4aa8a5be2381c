/*
 * Declares the entry points into a native simulation library and makes them callable from managed
 * code: UI start-up and shutdown, a processing step, copying out a frame, pointer input, a
 * date-time offset, and block or single reads and writes of two banks of 16-bit registers. Calls
 * run from managed into native code, except for the FPtr callback handed over at init, which
 * native code can call back with an int. Each import uses StdCall, and arrays cross as pointers to
 * their first element with no length attached. LV_Init refuses a null callback.
 */
using System;
using System.Runtime.InteropServices;


namespace DownloadTool
{
    public static class DeviceSimulation
    {

        /// <summary>
        /// The delegate behind the callback must stay referenced on the managed side for as long as
        /// native code may call it, because the function pointer does not keep it alive; the panel
        /// holds it in a static field for this.
        /// </summary>
        [DllImport("device_simulation.dll", EntryPoint = "DS_LVGL_init", CallingConvention = CallingConvention.StdCall)]
        public static extern void LVGL_init(FPtr cb);
        [DllImport("device_simulation.dll", EntryPoint = "DS_LVGL_deinit", CallingConvention = CallingConvention.StdCall)]
        public static extern void LVGL_deinit();
        [DllImport("device_simulation.dll", EntryPoint = "DS_LVGL_proccess", CallingConvention = CallingConvention.StdCall)]
        public static extern void LV_Process();
        /// <summary>
        /// A byte array is blittable, so it is pinned and passed by pointer and native writes land
        /// directly in it; the panel passes a buffer of width × height × 2 bytes.
        /// </summary>
        [DllImport("device_simulation.dll", EntryPoint = "DS_LVGL_Flush", CallingConvention = CallingConvention.StdCall)]
        public static extern void LV_Flush(byte[] buf);
        /// <summary>
        /// The panel passes coordinates already divided by its scaling factor, with 1 while pressed
        /// or dragging and 0 on release.
        /// </summary>
        [DllImport("device_simulation.dll", EntryPoint = "DS_LVGL_SendMouseEvent", CallingConvention = CallingConvention.StdCall)]
        public static extern void LV_SendMouseEvent(int x, int y, int m_event);

        /// <summary>
        /// No array lengths are passed, so every array must be at least as long as the native side
        /// reads; the path string is marshalled as a null-terminated ANSI string.
        /// </summary>
        [DllImport("device_simulation.dll", EntryPoint = "DS_Device_UI_init", CallingConvention = CallingConvention.StdCall)]
        public static extern void Device_UI_init(ushort[] DeviceSettings, 
                                                ushort[] UserVars,
                                                ushort[] UIcfg, 
                                                [MarshalAs(UnmanagedType.LPStr)]string IconsBinFilePath,
                                                ushort[] LogicScheme);


        [DllImport("device_simulation.dll", EntryPoint = "DS_Device_Close", CallingConvention = CallingConvention.StdCall)]
        public static extern void Device_Close();

        /// <summary>
        /// Signed, so negative offsets pass through unchanged.
        /// </summary>
        [DllImport("device_simulation.dll", EntryPoint = "DS_SetDateTimeOffset", CallingConvention = CallingConvention.StdCall)]
        public static extern void DS_SetDateTimeOffset(Int32 offset_s);

        /// <summary>
        /// Only a pointer and len go across, so data must hold at least len elements.
        /// </summary>
        [DllImport("device_simulation.dll", EntryPoint = "DS_WriteMultipleHoldingRegs", CallingConvention = CallingConvention.StdCall)]
        public static extern void DS_WriteMultipleHoldingRegs(UInt16 start_reg_addr, ushort[] data, UInt16 len);

        /// <summary>
        /// The caller's array is filled in place, so allocate it with at least len elements first.
        /// </summary>
        [DllImport("device_simulation.dll", EntryPoint = "DS_ReadMultipleHoldingRegs", CallingConvention = CallingConvention.StdCall)]
        public static extern void DS_ReadMultipleHoldingRegs(UInt16 start_reg_addr, ushort[] data, UInt16 len);

        [DllImport("device_simulation.dll", EntryPoint = "DS_WriteSingleHoldingReg", CallingConvention = CallingConvention.StdCall)]
        public static extern void DS_WriteSingleHoldingReg(UInt16 reg_addr, ushort data);

        [DllImport("device_simulation.dll", EntryPoint = "DS_ReadSingleHoldingReg", CallingConvention = CallingConvention.StdCall)]
        public static extern ushort DS_ReadSingleHoldingReg(UInt16 reg_addr);

        /// <summary>
        /// Same calling shape as the holding-register block calls, against the input-register bank.
        /// </summary>
        [DllImport("device_simulation.dll", EntryPoint = "DS_WriteMultipleInputRegs", CallingConvention = CallingConvention.StdCall)]
        public static extern void DS_WriteMultipleInputRegs(UInt16 start_reg_addr, ushort[] data, UInt16 len);

        [DllImport("device_simulation.dll", EntryPoint = "DS_ReadMultipleInputRegs", CallingConvention = CallingConvention.StdCall)]
        public static extern void DS_ReadMultipleInputRegs(UInt16 start_reg_addr, ushort[] data, UInt16 len);

        [DllImport("device_simulation.dll", EntryPoint = "DS_WriteSingleInputReg", CallingConvention = CallingConvention.StdCall)]
        public static extern void DS_WriteSingleInputReg(UInt16 reg_addr, ushort data);

        [DllImport("device_simulation.dll", EntryPoint = "DS_ReadSingleInputReg", CallingConvention = CallingConvention.StdCall)]
        public static extern ushort DS_ReadSingleInputReg(UInt16 reg_addr);

        /// <summary>
        /// StdCall on the delegate makes the generated function pointer match the convention of the
        /// exports it is handed to.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void FPtr(int value);

        /// <summary>
        /// With a null callback this returns without initialising, so no frame ever reaches the
        /// panel.
        /// </summary>
        public static void LV_Init(FPtr cb)
        {
            if (cb == null)
                return;
            LVGL_init(cb);
        }

    }
}

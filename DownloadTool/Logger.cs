/*
 * Appends lines to one log file per day under Config.Instance.LogDir and does nothing unless
 * Config.Instance.useLog is set. Every overload ends in the three-argument toLog, which serializes
 * writers with a lock on the Logger type and ignores file errors. SendMessage and the two message
 * numbers are exposed for sending window messages.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace DownloadTool
{
    static class Logger
    {
        public static int WM_CH_VERS = 3005;
        public static int WM_REFRESH_PROPGRID = 3006;

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private extern static IntPtr SendMessageWin32(IntPtr hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// Where user32 is absent (Mono on Linux) the message goes straight to the window's WndProc.
        /// </summary>
        public static IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return SendMessageWin32(hWnd, Msg, wParam, lParam);
            Control window = Control.FromHandle(hWnd);
            if (window == null) return IntPtr.Zero;
            object[] args = { Message.Create(hWnd, Msg, (IntPtr)wParam, (IntPtr)lParam) };
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, args);
            return ((Message)args[0]).Result;
        }

        public static void toLog(string message)
        {
            // Passing null args skips String.Format, so braces in the message are written
            // literally.
            toLog(true, message, null);
        }

        public static void toLog(string message, params object[] args)
        {
            toLog(true, message, args);
        }

        public static void toLog(bool addMessageTime, string message, params object[] args)
        {
            if (!Config.Instance.useLog) return;
                    
            lock (typeof(Logger))
            {
                // Format errors happen before the try block and reach the caller.
                if (args != null)
                    message = String.Format(message, args);
                string msg = addMessageTime ? "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "] " + message + "\r\n" : message;
                // The file name is the current date as yyyyMMdd followed by _lconf.txt, so a new
                // file starts each day.
                string path = String.Format(Config.Instance.LogDir + "{0}" + DateTime.Now.ToString("yyyyMMdd") + "_lconf.txt", Path.DirectorySeparatorChar);

                try
                {
                    if (!Directory.Exists(Config.Instance.LogDir))
                        Directory.CreateDirectory(Config.Instance.LogDir);
                    if (!File.Exists(path))
                    {
                        FileStream fs = File.Create(path);
                        fs.Close();
                    }

                    using (var fs = new StreamWriter(path, true, System.Text.Encoding.UTF8))
                    {
                        fs.Write(msg);
                        fs.Close();
                    }
                }
                catch { }
            }
        }
    }
}

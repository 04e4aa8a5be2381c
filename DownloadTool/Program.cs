/*
 * Starts the editor: enables visual styles, sets the default text rendering, calls
 * MainVar.LoadCustomFont, then runs MainForm until it closes; IsInDesignMode reports whether a
 * designer hosts the code.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Integration;

namespace DownloadTool
{
    static class Program
    {
        /// <summary>
        /// Evaluated once, when the class is first initialized.
        /// </summary>
        private static bool designMode =
            (LicenseManager.UsageMode == LicenseUsageMode.Designtime);

        public static bool IsInDesignMode()
        {
            return designMode;
        }

        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                CreateElementHost();
            }
            catch (Exception ex)
            {
                // Where WPF is absent (Mono) the WinForms program still starts.
                Logger.toLog("WPF is not available: " + ex.Message);
            }
            MainVar.LoadCustomFont();

            Application.Run(new MainForm());
        }

        /// <summary>
        /// Kept apart from Main: where WPF is absent, this method fails when it is compiled.
        /// </summary>
        private static void CreateElementHost()
        {
            ElementHost host = new ElementHost();
        }
    }
}

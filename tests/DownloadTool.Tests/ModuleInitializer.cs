using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace System.Runtime.CompilerServices
{
    // net48 does not declare it; the compiler and the runtime match it by name.
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace DownloadTool.Tests
{
    internal static class ModuleInitializer
    {
        /// <summary>
        /// Starts Windows Forms as Program.Main does, once, before any test creates MainForm:
        /// otherwise MainVar's static initializer opens the display on its own, which Mono
        /// refuses now and then.
        /// </summary>
        [ModuleInitializer]
        internal static void StartWindowsForms()
        {
            Application.EnableVisualStyles();
        }
    }
}

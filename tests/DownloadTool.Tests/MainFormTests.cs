/*
 * Checks MainForm's start-up wiring: its three tabs, main screen, icon list and property grid.
 * Also checks that connection settings entered in the form reach Config, survive a reload from
 * disk and are applied to the next form. Test parallelization is turned off because the tests
 * share static state such as MainForm.MainF, Config.Instance and Device3.Screens.
 */
using System.Linq;
using System.Windows.Forms;
using DownloadTool;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DownloadTool.Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// Searches the control tree depth-first and returns the first control of type T, also
        /// matching the name when one is given. Returns null when nothing matches.
        /// </summary>
        private static T Find<T>(Control root, string name = null) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T t && (name == null || c.Name == name)) return t;
                T found = Find<T>(c, name);
                if (found != null) return found;
            }
            return null;
        }

        [Fact]
        public void StartCreatesTheMainWindowWithScreenSchemeAndIcons()
        {
            using (var form = new MainForm())
            {
                Assert.Same(form, MainForm.MainF);
                var tabs = Find<TabControl>(form);
                Assert.Equal(new[] { "tabScreen", "tabScheme", "tabIcons" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Name));
                Assert.Same(form.MainDevice, Device3.Screens[0]);
                Assert.True(form.MainDevice.DisplayPanel.Active);
                Assert.Same(MainForm.IList, MainVar.IconList);
                Assert.Same(tabs.TabPages[2], MainForm.IList.Parent);
                Assert.Same(Find<PropertyGrid>(form), form.MainDevice.propertyGrid);
            }
        }

        [Fact]
        public void ConnectionSettingsAreWrittenToConfigAndSavedOnClosing()
        {
            using (var form = new MainForm())
            {
                // The form is shown so that Close runs its closing path, where the settings are
                // saved.
                form.Show();
                Find<RadioButton>(form, "rbTcp").Checked = true;
                Find<TextBox>(form, "edIpAddr").Text = "127.0.0.2";
                form.Close();
            }
            Assert.True(Config.Instance.UseGateway);
            // Reload reads the configuration again, so the values checked below must have been
            // written out, not just kept in memory.
            Config.Reload();
            Assert.True(Config.Instance.UseGateway);
            Assert.Equal("127.0.0.2", Config.Instance.IpAddr);
            using (var form = new MainForm())
                Assert.True(form.MainF_IsTCPchecked());
        }
    }
}

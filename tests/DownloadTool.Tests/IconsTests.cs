/*
 * Exercises the icon list held by MainForm from end to end. Small PNG files are made in a temp
 * folder, added as icons, reordered through the list's own move-up handler, saved to a .bfs file
 * and loaded back. The loaded icons are then checked through MainVar's image lookup and through an
 * icon widget.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using DownloadTool;
using Utils;
using Xunit;

namespace DownloadTool.Tests
{
    public class IconsTests
    {
        /// <summary>
        /// Writes a w by h 32-bit ARGB PNG filled with one red tint at the given alpha and returns
        /// its path. Alpha 255 gives a fully opaque image, and any lower value gives one that
        /// HasTransparency must flag.
        /// </summary>
        private static string Png(string dir, string name, int w, int h, int alpha)
        {
            string file = Path.Combine(dir, name);
            using (var bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.FromArgb(alpha, 200, 40, 40));
                bmp.Save(file, ImageFormat.Png);
            }
            return file;
        }

        [Fact]
        public void IconsAreAddedReorderedSavedToBfsAndLoadedBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), "DownloadToolIcons");
            Directory.CreateDirectory(dir);
            using (var form = new MainForm())
            {
                // Reading Handle creates the window handle, so the form is fully set up before the
                // icon list is used.
                IntPtr handle = form.Handle;
                IconList icons = MainForm.IList;
                string opaque = Png(dir, "opaque.png", 20, 10, 255), alpha = Png(dir, "alpha.png", 8, 8, 100);
                Assert.False(IconList.HasTransparency(new Bitmap(opaque)));
                Assert.True(IconList.HasTransparency(new Bitmap(alpha)));
                icons.AddItem(new IconListItem(opaque, 1));
                icons.AddItem(new IconListItem(alpha, 2, Color.White));
                Assert.Equal(icons.Items.Sum(i => i.IconSize), icons.GetAllIconsSize());

                icons.Items[1].Selected = true;
                // The move-up button handler is private, so it is called by reflection. It lifts
                // the selected second icon (8 wide) above the first (20 wide).
                typeof(IconList).GetMethod("btMoveUpIcon_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(icons, new object[] { null, EventArgs.Empty });
                Assert.Equal(new[] { 8, 20 }, icons.Items.Select(i => i.IconWidth));

                // The file is saved under version 3 and the setting is then set to 1, so the check
                // after loading shows that the version came back from the file.
                Config.Instance.FileSystemVers = 3;
                string bfs = Path.Combine(dir, "icons.bfs");
                Assert.True(icons.SaveFS(bfs, true));
                Config.Instance.FileSystemVers = 1;
                icons.Clear();
                ushort version;
                Assert.True(icons.LoadFS(bfs, out version));
                Type logger = typeof(MainForm).Assembly.GetType("DownloadTool.Logger");
                // The loaded version is sent through the logger's SendMessage to the main window,
                // which is expected to restore FileSystemVers from it.
                logger.GetMethod("SendMessage").Invoke(null, new object[] { MainForm.MainHandle, 3005, (int)version, 0 });
                Assert.Equal(3, Config.Instance.FileSystemVers);
                Assert.Equal(new[] { "8x8", "20x10" }, icons.Items.Select(i => i.IconWidth + "x" + i.IconHeight));
                Assert.NotNull(MainVar.GetIconImage(1));

                var view = (ViewIcon)form.AddWidget(WidgetType.Icon);
                view.Picture_Id_1 = 1;
                // After loading, the order is 8x8 then 20x10, so id 1 picks the second icon, which
                // is 20 pixels wide.
                Assert.Equal(20, MainVar.GetIconImage(view.Picture_Id_1).Width);
            }
            Directory.Delete(dir, true);
        }
    }
}

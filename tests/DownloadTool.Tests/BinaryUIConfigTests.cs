/*
 * Checks the BinaryUIConfig encoder and decoder. Each test builds screens in a MainForm, encodes
 * them, clears the project and loads the words back. One test round-trips every widget kind
 * together with text, colour, password and aux-screen settings. Another checks that a button's
 * text still loads under the fixed-text tag and that PropertyList round-trips its values. The last
 * checks that absent or malformed arrays are refused.
 */
using System.Drawing;
using System.Linq;
using DownloadTool;
using Utils;
using Xunit;

namespace DownloadTool.Tests
{
    public class BinaryUIConfigTests
    {
        private static readonly WidgetType[] Kinds = ScreenDesignerTests.Kinds;

        [Fact]
        public void ConfigOfEveryWidgetKindAndTheScreenTextsLoadsBack()
        {
            using (var form = new MainForm())
            {
                // Each kind gets its own Y position; for example, kind 3 sits at 65.
                foreach (WidgetType k in Kinds) form.AddWidget(k).PositionY = (short)(20 * (int)k + 5);
                var panel = form.MainDevice.DisplayPanel;
                var text = panel.ListText.Single();
                text.TextBefore = "T=";
                text.Alignment = eAlignment.Right;
                text.FontSize = eFontSize.F24;
                panel.ListImageButton.Single().ButtonColor = Color.FromArgb(0xF8, 0, 0);
                panel.ListButtonArray.Single().ButtonArrayText = "A,B";
                panel.Text_1 = "first";
                panel.Text_100 = "hundredth";
                panel.ScreenPassword = 1234;
                form.AddAuxScreen();
                form.AddWidget(WidgetType.Switch);

                string err;
                ushort[] cfg = BinaryUIConfig.MakeBinaryUIConfig(form.MainDevice, out err);
                Assert.Equal("", err);
                // The first word holds the count of the words after it.
                Assert.Equal(cfg.Length - 1, cfg[0]);

                // The project is marked unchanged before NewProject, after which the panel must
                // have no widgets.
                MainVar.SetChanged(false);
                form.NewProject();
                Assert.Empty(panel.Widgets);
                Assert.True(BinaryUIConfig.LoadBinaryUIConfig(cfg, form.MainDevice, null, out err), err);

                // The kinds are compared in sorted order, so the order of loading does not matter.
                Assert.Equal(Kinds.OrderBy(k => (int)k), panel.Widgets.Select(w => w.wType).OrderBy(k => (int)k));
                Assert.Equal(1, form.MainDevice.AuxScreenCount);
                Assert.Equal("first", panel.Text_1);
                Assert.Equal("hundredth", panel.Text_100);
                Assert.Equal(1234, panel.ScreenPassword);
                text = panel.ListText.Single();
                Assert.Equal("T=", text.TextBefore);
                Assert.Equal(eAlignment.Right, text.Alignment);
                Assert.Equal(eFontSize.F24, text.FontSize);
                Assert.Equal(Color.FromArgb(0xF8, 0, 0).ToArgb(), panel.ListImageButton.Single().ButtonColor.ToArgb());
                Assert.Equal("A,B", panel.ListButtonArray.Single().ButtonArrayText);
                // Encoding the reloaded project must give exactly the same words again.
                Assert.Equal(cfg, BinaryUIConfig.MakeBinaryUIConfig(form.MainDevice, out err));
            }
        }

        [Fact]
        public void ButtonFixedTextAndParametersAfterTheFirstAreDecoded()
        {
            using (var form = new MainForm())
            {
                ((ViewButton)form.AddWidget(WidgetType.Button)).Text = "OK";
                string err;
                ushort[] cfg = BinaryUIConfig.MakeBinaryUIConfig(form.MainDevice, out err);
                // A property header word holds the property type in its high byte and 2 in its low
                // byte.
                ushort released = (ushort)(((int)PropertyType.PROPERTY_TYPE_BUTTON_STRING_RELEASED_TEXT << 8) | 2);
                int at = System.Array.IndexOf(cfg, released);
                // Swaps the button's released-text tag for the fixed-text tag; the load must still
                // put "OK" into the button's Text.
                cfg[at] = (ushort)(((int)PropertyType.PROPERTY_TYPE_TEXT_STRING_FIXED_TEXT << 8) | 2);
                MainVar.SetChanged(false);
                form.NewProject();
                Assert.True(BinaryUIConfig.LoadBinaryUIConfig(cfg, form.MainDevice, null, out err), err);
                Assert.Equal("OK", form.MainDevice.DisplayPanel.ListButton.Single().Text);
            }

            var list = new PropertyList();
            list.Add((ushort)5);
            list.Add(1.5f);
            ushort[] regs = list.ToArray();
            int idx = 0;
            var back = PropertyList.FromArray(regs, ref idx);
            Assert.Equal(new object[] { (ushort)5, 1.5f }, back.Select(p => p.Value));
            // idx must end just past the last word, so FromArray reads exactly what ToArray wrote.
            Assert.Equal(regs.Length, idx);
        }

        [Fact]
        public void EmptyOrMissingConfigIsRefused()
        {
            using (var form = new MainForm())
            {
                string err;
                Assert.False(BinaryUIConfig.LoadBinaryUIConfig(null, form.MainDevice, null, out err));
                Assert.False(BinaryUIConfig.LoadBinaryUIConfig(new ushort[] { 0 }, form.MainDevice, null, out err));
                // The first word claims 5 more words but only 1 follows, which gives the length
                // error checked below.
                Assert.False(BinaryUIConfig.LoadBinaryUIConfig(new ushort[] { 5, 1 }, form.MainDevice, null, out err));
                Assert.Equal("Incorrect config length", err);
            }
        }
    }
}

/*
 * Tests the screen designer: adding each widget kind with unique names and ids, selecting and
 * dragging with the mouse, and editing through the property grid. It also covers reordering,
 * clipboard operations, auxiliary screens, saving and reopening a project file, and refusing a
 * file that is not a project. Mouse input is simulated by invoking the protected Control handlers
 * through reflection, so no real input events are needed.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DownloadTool;
using Utils;
using Xunit;

namespace DownloadTool.Tests
{
    public class ScreenDesignerTests
    {
        /// <summary>
        /// One widget of each kind; the save-and-load test also uses this list to fill a screen.
        /// </summary>
        internal static readonly WidgetType[] Kinds =
            { WidgetType.Text, WidgetType.Button, WidgetType.ButtonArray, WidgetType.Icon, WidgetType.Bar,
              WidgetType.Slider, WidgetType.Switch, WidgetType.Input, WidgetType.ImageButton };

        /// <summary>
        /// Calls the named protected Control mouse handler, such as OnMouseDown, with a single
        /// left-button click at x,y in the control's coordinates.
        /// </summary>
        private static void Mouse(Control c, string handler, int x, int y)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        [Fact]
        public void EachKindOfWidgetIsAddedNamedAndCreatedInTheRenderer()
        {
            using (var form = new MainForm())
            {
                foreach (WidgetType k in Kinds) form.AddWidget(k);
                form.AddWidget(WidgetType.Text);
                var panel = form.MainDevice.DisplayPanel;
                // Names are the kind plus a counter kept per kind, so the second Text widget
                // becomes Text_2 while every other kind stops at _1.
                Assert.Equal(new[] { "Text_1", "Button_1", "ButtonArray_1", "Icon_1", "Bar_1", "Slider_1", "Switch_1", "Input_1", "ImageButton_1", "Text_2" },
                    panel.Widgets.Select(w => w.Name));
                // Every widget is expected to get a positive id, with no two alike.
                Assert.Equal(panel.Widgets.Count, panel.Widgets.Select(w => w.widjetID).Where(id => id > 0).Distinct().Count());
                Assert.True(form.MainDevice.Changed);
            }
        }

        [Fact]
        public void ClickSelectsIntoTheGridAndDragMovesTheWidget()
        {
            using (var form = new MainForm())
            {
                var panel = form.MainDevice.DisplayPanel;
                var a = (ViewButton)form.AddWidget(WidgetType.Button);
                var b = form.AddWidget(WidgetType.Text);
                int clicks = 0;
                a.ElementClicked += (s, e) => clicks++;
                // A press at 5,5 and a release at 25,35 drag the button by 20,30. The expected
                // 30,40 means it starts at 10,10.
                Mouse(a, "OnMouseDown", 5, 5);
                Mouse(a, "OnMouseMove", 25, 35);
                Mouse(a, "OnMouseUp", 25, 35);
                // The click after the drag still selects the button, shows it in the grid and
                // raises ElementClicked exactly once.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(a, new object[] { EventArgs.Empty });
                Assert.True(a.Selected);
                Assert.False(b.Selected);
                Assert.Equal(1, clicks);
                Assert.Same(a, form.MainDevice.propertyGrid.SelectedObject);
                Assert.Equal(new short[] { 30, 40 }, new[] { a.PositionX, a.PositionY });

                a.Text = "Go";
                Assert.Equal("Go", a.Text);
                // A press on an empty part of the panel clears the selection and puts the panel
                // itself into the grid.
                Mouse(panel, "OnMouseDown", 300, 400);
                Assert.False(a.Selected);
                Assert.Same(panel, form.MainDevice.propertyGrid.SelectedObject);
            }
        }

        [Fact]
        public void GridEditsMarkTheProjectChangedAndFixedTextIsTyped()
        {
            using (var form = new MainForm())
            {
                var text = (ViewText)form.AddWidget(WidgetType.Text);
                text.Selected = true;
                PropertyGrid grid = form.MainDevice.propertyGrid;
                // The properties come from the widget's type converter, which makes Text read-only
                // for HR_Text and editable for Fixed_Text.
                PropertyDescriptorCollection props = TypeDescriptor.GetConverter(text).GetProperties(text);
                props["TextType"].SetValue(text, eTextType.HR_Text);
                Assert.True(props["Text"].IsReadOnly);
                props["TextType"].SetValue(text, eTextType.Fixed_Text);
                Assert.False(props["Text"].IsReadOnly);

                // The changed flag is cleared first, so the assertion below shows that the grid
                // edit set it.
                MainVar.SetChanged(false);
                props["Text"].SetValue(text, "Pump on");
                // OnPropertyValueChanged is protected, so it is invoked by reflection to run the
                // grid's handling of an edit.
                typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(grid, new object[] { new PropertyValueChangedEventArgs(grid.SelectedGridItem, "") });
                Assert.Equal("Pump on", text.Text);
                Assert.True(form.MainDevice.Changed);
            }
        }

        [Fact]
        public void DeleteReorderCopyCutAndPasteWidgets()
        {
            using (var form = new MainForm())
            {
                var panel = form.MainDevice.DisplayPanel;
                var text = form.AddWidget(WidgetType.Text);
                var button = form.AddWidget(WidgetType.Button);
                button.Selected = true;
                // Sending to back moves the selected widget to index 0, and bringing to front
                // moves it to the end of the list.
                panel.MoveSelectedToBack();
                Assert.Same(button, panel.Widgets[0]);
                panel.MoveSelectedToFront();
                Assert.Same(button, panel.Widgets[1]);

                panel.CopySelected();
                // A pasted copy gets the next free name of its kind and keeps the source widget's
                // position.
                panel.Paste();
                Assert.Equal(new[] { "Text_1", "Button_1", "Button_2" }, panel.Widgets.Select(w => w.Name));
                Assert.Equal(button.PositionX, panel.Widgets[2].PositionX);

                text.Selected = true;
                panel.CutSelected();
                Assert.DoesNotContain(text, panel.Widgets);
                // After the cut, the name Text_1 is free again, so the pasted widget keeps it and
                // is added at the end.
                panel.Paste();
                Assert.Equal("Text_1", panel.Widgets.Last().Name);

                panel.Widgets.Last().Selected = true;
                form.DeleteSelectedWidgets();
                Assert.Equal(new[] { "Button_1", "Button_2" }, panel.Widgets.Select(w => w.Name));
            }
        }

        [Fact]
        public void AuxiliaryScreensAreAddedSwitchedCopiedAndDeleted()
        {
            using (var form = new MainForm())
            {
                form.AddWidget(WidgetType.Slider);
                form.MainDevice.DisplayPanel.Text_3 = "three";
                // The screen is copied before the auxiliary screen exists, and pasting later puts
                // its widgets and texts into the new screen.
                form.CopyCurrentScreen();
                // Adding an auxiliary screen makes it current and deactivates the main screen's
                // panel.
                Device3 aux = form.AddAuxScreen();
                Assert.Equal(1, form.MainDevice.AuxScreenCount);
                Assert.Same(aux, Device3.Current);
                Assert.False(form.MainDevice.DisplayPanel.Active);

                form.PasteScreen();
                Assert.Equal("Slider_1", aux.DisplayPanel.Widgets.Single().Name);
                Assert.Equal("three", aux.DisplayPanel.Text_3);

                // ShowScreen takes a screen index, with 0 being the main screen.
                form.ShowScreen(0);
                Assert.True(form.MainDevice.DisplayPanel.Active);
                form.ShowScreen(1);
                form.DeleteCurrentScreen(false);
                Assert.Equal(0, form.MainDevice.AuxScreenCount);
                Assert.Same(form.MainDevice, Device3.Current);

                // AddAuxScreen returns null once the limit is reached. Screens also counts the
                // main screen, so it ends at MAX_SCREEN_CNT.
                while (form.AddAuxScreen() != null) { }
                Assert.Equal(MainVar.MAX_SCREEN_CNT, Device3.Screens.Count);
            }
        }

        [Fact]
        public void SavedProjectOpensAgainWithTheSameScreensTextsAndWidgets()
        {
            // The project is saved from one form and opened in a fresh one. Both saves must
            // produce the same text, so a load followed by a save changes nothing.
            string file = Path.Combine(Path.GetTempPath(), "DownloadToolTest.lcfg");
            string saved;
            using (var form = new MainForm())
            {
                foreach (WidgetType k in Kinds) form.AddWidget(k);
                var bar = (ViewBar)form.MainDevice.DisplayPanel.Widgets.Single(w => w is ViewBar);
                bar.MaxValue = 77;
                bar.PositionY = 123;
                form.MainDevice.DisplayPanel.ScreenPassword = 42;
                form.MainDevice.DisplayPanel.Text_100 = "last";
                var aux = form.AddAuxScreen();
                var text = (ViewText)form.AddWidget(WidgetType.Text);
                text.TextBefore = "T=";
                Assert.True(form.SaveProject(file));
                // Saving clears the changed flag, and loading leaves it clear.
                Assert.False(form.MainDevice.Changed);
                saved = File.ReadAllText(file);
            }
            using (var form = new MainForm())
            {
                Assert.True(form.LoadProject(file));
                Assert.Equal(1, form.MainDevice.AuxScreenCount);
                var panel = form.MainDevice.DisplayPanel;
                // Only the nine widgets from Kinds are on the main screen. The text widget went to
                // the auxiliary screen, which was current when it was added.
                Assert.Equal(9, panel.Widgets.Count);
                Assert.Equal(42, panel.ScreenPassword);
                Assert.Equal("last", panel.Text_100);
                var bar = (ViewBar)panel.Widgets.Single(w => w is ViewBar);
                Assert.Equal(77, bar.MaxValue);
                Assert.Equal(123, bar.PositionY);
                Assert.Equal("T=", ((ViewText)Device3.Screens[1].DisplayPanel.Widgets.Single()).TextBefore);
                Assert.False(form.MainDevice.Changed);
                Assert.True(form.SaveProject(file));
                Assert.Equal(saved, File.ReadAllText(file));
            }
            File.Delete(file);
        }

        [Fact]
        public void AFileWithoutTheDeviceSectionIsRefused()
        {
            string file = Path.GetTempFileName();
            var bytes = new byte[4096];
            // A fixed seed gives the same 4096 random bytes on every run, and ProjectFile.Read
            // must reject them with InvalidDataException.
            new Random(7).NextBytes(bytes);
            File.WriteAllBytes(file, bytes);
            using (new MainForm())
            using (var sr = new StreamReader(file))
                Assert.Throws<InvalidDataException>(() => ProjectFile.Read(sr));
            File.Delete(file);
        }
    }
}

/*
 * The device on the Screen tab: a frame around one DisplayPanel. Screens[0] is the main device;
 * every auxiliary screen is another Device3 appended with AddScreen, and the one shown is the
 * active one. The main device also holds the project's colours and its changed flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DownloadTool
{
    public class Device3 : UserControl
    {
        /// <summary>The screens of the project; index 0 is the main device.</summary>
        public static List<Device3> Screens = new List<Device3>();

        private Color _uiBackgroundColor = MainVar.DefUIBackgroundColor;
        private Color _uiDefaultTextColor = MainVar.DefUITextColor;

        public Device3()
        {
            DisplayPanel = new DisplayPanel { Location = new Point(96, 87) };
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            Size = new Size(512, 654);
            Controls.Add(DisplayPanel);
        }

        [Browsable(false)]
        public DisplayPanel DisplayPanel { get; private set; }

        /// <summary>The grid that shows the selected widget; the main window hands it in.</summary>
        [Browsable(false)]
        public PropertyGrid propertyGrid { get; set; }

        [Browsable(false)]
        public ViewElement SelectedElement { get; set; }

        /// <summary>Unsaved changes; set through MainVar.SetChanged.</summary>
        [Browsable(false)]
        public bool Changed { get; set; }

        [Browsable(false)]
        public int AuxScreenCount { get { return Math.Max(0, Screens.Count - 1); } }

        [Category("Element"), LDisplayName("pUIBackgroundColor"), LDescription("pUIBackgroundColorDescr")]
        public Color UIBackgroundColor
        {
            get { return _uiBackgroundColor; }
            set
            {
                _uiBackgroundColor = value;
                if (DisplayPanel.Active) LVGL.SetScreenBgColor(MainVar.Color_to_RGB565(value));
                MainVar.SetChanged(true);
            }
        }

        [Category("Element"), LDisplayName("pUIDefaultTextColor"), LDescription("pUIDefaultTextColorDescr")]
        public Color UIDefaultTextColor
        {
            get { return _uiDefaultTextColor; }
            set { _uiDefaultTextColor = value; MainVar.SetChanged(true); }
        }

        /// <summary>Master RS-485 port: index into MasterSettingsF's baud rates (115200 ... 2400).</summary>
        [LCategory("catMasterRS485"), LDisplayName("pRS485Baudrate"), LDescription("pRS485BaudrateDescr")]
        public int RS485Baudrate { get; set; }

        /// <summary>Index into MasterSettingsF's parities (none, odd, even).</summary>
        [LCategory("catMasterRS485"), LDisplayName("pRS485Parity"), LDescription("pRS485ParityDescr")]
        public int RS485Parity { get; set; }

        /// <summary>Index into MasterSettingsF's stop bits (1, 2).</summary>
        [LCategory("catMasterRS485"), LDisplayName("pRS485StopBits"), LDescription("pRS485StopBitsDescr")]
        public int RS485StopBits { get; set; }

        [LCategory("catMasterRS485"), LDisplayName("pRS485Timeout"), LDescription("pRS485TimeoutDescr")]
        public int RS485Timeout { get; set; } = 100;

        /// <summary>Makes the first device the main one, shown and active in the renderer.</summary>
        public void Init()
        {
            if (Screens.Count == 0) Screens.Add(this);
            if (Screens[0] == this) ShowScreen();
        }

        /// <summary>1 is the light theme; any other value the dark one.</summary>
        public void SetTheme(int theme)
        {
            BackColor = theme == 1 ? Color.White : Color.Black;
            DisplayPanel.BorderStyle = theme == 1 ? BorderStyle.Fixed3D : BorderStyle.None;
            Refresh();
        }

        /// <summary>Appends an auxiliary screen beside this device and shows it.</summary>
        public void AddScreen(Device3 screen)
        {
            Screens.Add(screen);
            if (Parent != null && screen.Parent == null)
            {
                screen.Location = Location;
                screen.Anchor = Anchor;
                Parent.Controls.Add(screen);
            }
            screen.ShowScreen();
        }

        /// <summary>The screen shown now.</summary>
        public static Device3 Current { get { return Screens.FirstOrDefault(d => d.DisplayPanel.Active) ?? Screens.FirstOrDefault(); } }

        /// <summary>Removes an auxiliary screen and shows the main one.</summary>
        public void DeleteScreen(Device3 screen)
        {
            if (screen == Screens[0] || !Screens.Remove(screen)) return;
            screen.DisplayPanel.Active = false;
            if (screen.Parent != null) screen.Parent.Controls.Remove(screen);
            screen.Dispose();
            Screens[0].ShowScreen();
            MainVar.SetChanged(true);
        }

        /// <summary>Empties the project: no auxiliary screen, no widget, the default colours.</summary>
        public void Clear()
        {
            foreach (Device3 d in Screens.Skip(1).ToList()) DeleteScreen(d);
            ShowScreen();
            DisplayPanel.Clear();
            UIBackgroundColor = MainVar.DefUIBackgroundColor;
            UIDefaultTextColor = MainVar.DefUITextColor;
            RS485Baudrate = RS485Parity = RS485StopBits = 0;
            RS485Timeout = 100;
            MainVar.SetChanged(false);
        }

        /// <summary>Shows this screen and makes its widgets the renderer's objects.</summary>
        public void ShowScreen()
        {
            foreach (Device3 d in Screens)
            {
                if (d == this) continue;
                d.DisplayPanel.Active = false;
                d.Visible = false;
            }
            Visible = true;
            DisplayPanel.Active = true;
            LVGL.SetScreenBgColor(MainVar.Color_to_RGB565(Screens[0]._uiBackgroundColor));
            BringToFront();
        }
    }
}

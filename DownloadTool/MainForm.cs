/*
 * The main window: the Screen tab with the device (Device3.Screens[0]), the Scheme tab that hosts
 * the logic scheme in an ElementHost where WPF is present, the Icons tab with the IconList, the
 * property grid of the selected element, the connection settings that the device dialogs read
 * from Config, and a status strip with the used UI-config and icons storage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using DownloadTool.Properties;
using NetworkModel;
using Utils;

namespace DownloadTool
{
    public partial class MainForm : Form
    {
        /// <summary>Size of the device's icon storage, as IconList checks it.</summary>
        public const long IconsStorageSize = 6422528;

        public static MainForm MainF = null;
        public static IconList IList = null;
        public static IntPtr MainHandle = IntPtr.Zero;

        public Device3 MainDevice = null;
        public bool emulateMode = false;

        /// <summary>
        /// The tab control, property grid and status labels are built here; the constructor
        /// arranges them into the window.
        /// </summary>
        private readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly TabPage tabScreen = new TabPage(Resources.tsScreen) { Name = "tabScreen" };
        private readonly Panel screenHost = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
        private readonly TabPage tabScheme = new TabPage(Resources.tsScheme) { Name = "tabScheme" };
        private readonly TabPage tabIcons = new TabPage(Resources.tsIcons) { Name = "tabIcons" };
        private readonly PropertyGrid propertyGrid = new PropertyGrid { Dock = DockStyle.Fill };
        private readonly ToolStripStatusLabel lblUsedConfigStorage = new ToolStripStatusLabel();
        private readonly ToolStripStatusLabel lblUsedIconsStorage = new ToolStripStatusLabel();

        /// <summary>
        /// The connection controls are filled from Config by LoadConnectionSettings and written
        /// back to Config by StoreConnectionSettings after every edit. The device dialogs read
        /// Config, not these controls.
        /// </summary>
        private readonly RadioButton rbRTU = new RadioButton { Name = "rbRTU", Text = Resources.rbRTU, AutoSize = true };
        private readonly RadioButton rbTcp = new RadioButton { Name = "rbTcp", Text = Resources.rbTcp, AutoSize = true };
        private readonly ComboBox cbPort = new ComboBox { Name = "cbPort" };
        private readonly ComboBox cbBaud = new ComboBox { Name = "cbBaud", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox cbDataBits = new ComboBox { Name = "cbDataBits", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox cbParity = new ComboBox { Name = "cbParity", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox cbStopBits = new ComboBox { Name = "cbStopBits", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox edIpAddr = new TextBox { Name = "edIpAddr" };
        /// <summary>
        /// LoadConnectionSettings clamps the stored port to this 1 to 32000 range before assigning
        /// it. NumericUpDown.Value throws ArgumentOutOfRangeException for a value outside
        /// Minimum..Maximum.
        /// </summary>
        private readonly NumericUpDown edIpPort = new NumericUpDown { Name = "edIpPort", Minimum = 1, Maximum = 32000 };
        /// <summary>
        /// The load clamps the stored slave id only from above, to 247. On store the value is cast
        /// to byte, which holds all of 0..247.
        /// </summary>
        private readonly NumericUpDown edSlaveAdr = new NumericUpDown { Name = "edSlaveAdr", Minimum = 0, Maximum = 247 };
        private readonly CheckBox cbBroadcast = new CheckBox { Name = "cbBroadcast", Text = Resources.cbBroadcast, AutoSize = true };

        /// <summary>
        /// Entry i of this list stands for Device3.Screens[i]. UpdateScreenList rebuilds it after
        /// every change to the screens.
        /// </summary>
        private readonly ToolStripComboBox cbScreens = new ToolStripComboBox { Name = "cbScreens", DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// The name stays null until a load or save succeeds, and ClearProject sets it back to
        /// null. While it is null, a plain Save asks for a name just as "Save as..." does.
        /// </summary>
        private string projectFileName = null;
        /// <summary>
        /// This instance is handed to the RTC form. The Modbus debug link in
        /// MainF_EnableTimerVisualCfgStatusInfo's region makes its own instance instead.
        /// </summary>
        private readonly modbus mb = new modbus();

        private readonly ToolStripStatusLabel lblUsedLogicStorage = new ToolStripStatusLabel();
        private MenuStrip mainMenu;
        private ToolStrip screenToolbar;
        /// <summary>
        /// Its Tick handler stops the timer before refreshing. Each Start therefore gives one
        /// refresh about 500 ms later, not a repeating one.
        /// </summary>
        private readonly Timer timerVisualCfgStatusInfo = new Timer { Interval = 500 };

        /// <summary>The logic scheme's host, or null where WPF is absent.</summary>
        public Control SchemeHost { get; private set; }

        /// <summary>The hosted UserControlLogicScheme, typed object so that the window runs where WPF is absent.</summary>
        private object logicScheme = null;

        /// <summary>
        /// At most one of these links is set at a time, because MainF_LogicScheme_RealTimeDebugInit
        /// drops both before creating one.
        /// </summary>
        private RealTimeDebugViaModbus realTimeDebugViaModbus = null;
        private RealTimeDebugForSimulation realTimeDebugForSimulation = null;

        public MainForm()
        {
            // MainF is set first, so any code reached from the steps below that reads it finds
            // this window.
            MainF = this;
            Text = "DownloadTool";
            ClientSize = new Size(1100, 760);
            StartPosition = FormStartPosition.CenterScreen;

            var status = new StatusStrip();
            // The labels show left to right: UI config, logic config, icons.
            status.Items.AddRange(new ToolStripItem[] { lblUsedConfigStorage, lblUsedLogicStorage, lblUsedIconsStorage });
            timerVisualCfgStatusInfo.Tick += (s, e) =>
            {
                timerVisualCfgStatusInfo.Stop();
                Device_UpdateUsedConfigStorage();
                MainF_LogicScheme_UpdateUsedConfigStorage();
            };

            // FixedPanel.Panel2 keeps the right pane's width when the window is resized; only the
            // tabs on the left grow or shrink.
            var split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel2 };
            tabs.TabPages.AddRange(new[] { tabScreen, tabScheme, tabIcons });
            split.Panel1.Controls.Add(tabs);
            split.Panel2.Controls.Add(propertyGrid);
            // Any edit made in the property grid marks the project as changed.
            propertyGrid.PropertyValueChanged += (s, e) => MainVar.SetChanged(true);
            split.Panel2.Controls.Add(CreateConnectionSettings());
            // WinForms docks the last-added control first. So the Fill controls, added before the
            // bottom-docked status strip and the top-docked menu, take only the space left over.
            // The same holds for the connection box under the grid and for the toolbar above
            // screenHost.
            Controls.Add(split);
            Controls.Add(status);
            Controls.Add(mainMenu = CreateMenu());
            tabScreen.Controls.Add(screenHost);
            tabScreen.Controls.Add(screenToolbar = CreateScreenToolbar());
            // With the client width of 1100, the splitter lands at 740, which leaves about 360
            // pixels for the grid and connection settings. Math.Max keeps the left pane at least
            // 100 wide.
            split.SplitterDistance = Math.Max(100, ClientSize.Width - 360);

            IList = new IconList { Dock = DockStyle.Fill };
            // The same IconList object is published through MainVar as well as through the static
            // IList.
            MainVar.IconList = IList;
            tabIcons.Controls.Add(IList);

            // Screens is static and shared. It is emptied before the main device is made, so that
            // entries from an earlier window do not stay in it.
            Device3.Screens.Clear();
            MainDevice = new Device3 { Location = new Point(8, 8) };
            // The property grid is given to the device before Init runs.
            MainDevice.propertyGrid = propertyGrid;
            screenHost.Controls.Add(MainDevice);
            MainDevice.Init();
            MainDevice.SetTheme(Config.Instance.DeviceTheme);

            try
            {
                // The WPF work sits in a method of its own. The runtime resolves types when it
                // compiles the method that names them, so a missing assembly shows up as an
                // exception at this call, where the catch can take it. logicScheme then stays null
                // and every logic-scheme path is skipped.
                CreateSchemeHost();
            }
            catch (Exception ex)
            {
                tabScheme.Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "The logic scheme needs WPF, which this system lacks (" + ex.GetType().Name + ")." });
            }

            // Settings are loaded after all controls exist. Their change handlers are attached
            // only at the end of that load.
            LoadConnectionSettings();
            MainDevice.DisplayPanel.SelectScreen();
            UpdateScreenList();
            // The building steps above can mark the project as changed; this resets the flag so a
            // fresh window has no unsaved changes.
            MainVar.SetChanged(false);
            Device_UpdateUsedIconsStorageInfo();
        }

        /// <summary>Hosts the logic scheme; throws where WPF cannot be loaded.</summary>
        private void CreateSchemeHost()
        {
            var scheme = new UserControlLogicScheme();
            var host = new System.Windows.Forms.Integration.ElementHost { Dock = DockStyle.Fill, Child = scheme };
            tabScheme.Controls.Add(host);
            SchemeHost = host;
            logicScheme = scheme;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The handle is published statically once Windows has created it. It changes if the
            // handle is ever recreated.
            MainHandle = Handle;
        }

        protected override void WndProc(ref Message m)
        {
            // For this message the version arrives in WParam. The cast keeps only the low 16 bits,
            // so 0x10005 would be stored as 5. The message is still passed to the base handler.
            if (m.Msg == Logger.WM_CH_VERS)
                Config.Instance.FileSystemVers = (ushort)m.WParam.ToInt32();
            base.WndProc(ref m);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Choosing Cancel in the save prompt, or a failed save, keeps the window open.
            if (!AskToSaveChanges()) e.Cancel = true;
            // The base call runs after Cancel is set, so FormClosing subscribers see the decision.
            base.OnFormClosing(e);
            if (e.Cancel) return;
            StoreConnectionSettings();
            // A failure to write the configuration is only logged and does not stop the window
            // from closing.
            try { Config.Instance.Save(); } catch (Exception ex) { Logger.toLog(ex.Message); }
        }

        /// <summary>Shows the size of the binary UI config of the project.</summary>
        public void Device_UpdateUsedConfigStorage()
        {
            if (MainDevice == null) return;
            string err;
            // This returns null and fills err when the UI config cannot be built; the label then
            // shows the error. Otherwise the length is in 16-bit registers, so 1500 registers read
            // as 3000 bytes.
            ushort[] cfg = BinaryUIConfig.MakeBinaryUIConfig(MainDevice, out err);
            lblUsedConfigStorage.Text = cfg == null ? err : string.Format(Resources.lUsedUIConfigStorageInfoText, cfg.Length * 2);
        }

        /// <summary>Shows the size of the icons against the device's icon storage.</summary>
        public void Device_UpdateUsedIconsStorageInfo()
        {
            if (IList == null) return;
            long size = IList.GetAllIconsSize();
            // The percentage uses integer division on long values. For example, 3211264 bytes of
            // icons against the 6422528-byte storage shows 50.
            lblUsedIconsStorage.Text = string.Format(Resources.lUsedIconsStorageInfoText, size, IconsStorageSize, size * 100 / IconsStorageSize);
        }

        public bool MainF_IsTCPchecked()
        {
            return rbTcp.Checked;
        }

        #region Screen designer
        private MenuStrip CreateMenu()
        {
            var menu = new MenuStrip { Name = "mainMenu" };
            var file = new ToolStripMenuItem("File");
            file.DropDownItems.Add(Resources.btNew, null, (s, e) => NewProject());
            file.DropDownItems.Add(Resources.btLoad, null, (s, e) => OpenProject());
            file.DropDownItems.Add(Resources.btSave, null, (s, e) => SaveProject(false));
            file.DropDownItems.Add("Save as...", null, (s, e) => SaveProject(true));
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add("Exit", null, (s, e) => Close());
            menu.Items.Add(file);
            var device = new ToolStripMenuItem(Resources.tsDevice);
            device.DropDownItems.Add(Resources.wSetDT, null, (s, e) => OpenRtcForm());
            device.DropDownItems.Add(Resources.btMasterRTUSettings, null, (s, e) => OpenMasterSettings());
            // The firmware dialog is modal and is disposed when it closes.
            device.DropDownItems.Add(Resources.msgUpdateFW, null, (s, e) => { using (var f = new FwUpdateF()) f.ShowDialog(this); });
            device.DropDownItems.Add(new ToolStripSeparator());
            device.DropDownItems.Add(Resources.btEmulate, null, (s, e) => StartEmulation());
            device.DropDownItems.Add(Resources.btEmulateStop, null, (s, e) => StopEmulation());
            menu.Items.Add(device);
            // Setting MainMenuStrip makes this strip the form's main menu for keyboard access.
            MainMenuStrip = menu;
            return menu;
        }

        /// <summary>Reads and sets the device's clock over the main window's connection.</summary>
        public MasterReadWriteRtcF CreateRtcForm()
        {
            // The slave id, broadcast flag and mode come from Config. StoreConnectionSettings
            // keeps Config in step with every edit, so the form gets the settings shown at the
            // moment of opening.
            return new MasterReadWriteRtcF(mb, Config.Instance.slaveId, Config.Instance.Broadcast, MainF_IsTCPchecked());
        }

        private void OpenRtcForm()
        {
            using (var f = CreateRtcForm()) f.ShowDialog(this);
        }

        /// <summary>The window of the simulated device while emulating.</summary>
        public Form EmulationWindow { get; private set; }

        /// <summary>
        /// Without a hosted scheme, the simulation gets an empty scheme array instead of calling
        /// into WPF types.
        /// </summary>
        private ushort[] LogicSchemesForSimulation() { return logicScheme != null ? SerializeLogicSchemes() : new ushort[0]; }

        /// <summary>Hands the project to the simulated device and shows it.</summary>
        public void StartEmulation()
        {
            // Only one emulation runs at a time; a second start does nothing while the window is
            // open.
            if (EmulationWindow != null) return;
            string err;
            ushort[] uiConfig = BinaryUIConfig.MakeBinaryUIConfig(MainDevice, out err);
            if (uiConfig == null)
            {
                MsgBox.Show(this, err, Resources.btEmulate, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The icon image is written to a fixed temporary file name, so each run overwrites the
            // last.
            string icons = Path.Combine(Path.GetTempPath(), "DownloadTool_emulation.bfs");
            // With no icons, the short-circuit skips SaveFS. An empty path is handed over both
            // then and when the save fails.
            if (IList.Items.Count == 0 || !IList.SaveFS(icons, true)) icons = "";
            DeviceSimulation.Device_UI_init(new ushort[0], BinaryUIConfig.SerializeUserVars(MainDevice), uiConfig, icons, LogicSchemesForSimulation());
            // The flag is set before the window opens. A real-time debug init made while emulating
            // therefore picks the simulation link.
            emulateMode = true;
            var device = new Controls.Device3_Simulation { Dock = DockStyle.Fill };
            device.SetTheme(Config.Instance.DeviceTheme);
            // The window is sized to the device and cannot be resized or maximised.
            EmulationWindow = new Form { Text = Resources.btEmulate, ClientSize = device.Size, FormBorderStyle = FormBorderStyle.FixedSingle, MaximizeBox = false };
            EmulationWindow.Controls.Add(device);
            // Closing the window by hand also tears the simulation down.
            EmulationWindow.FormClosed += (s, e) => StopEmulation();
            EmulationWindow.Show(this);
        }

        /// <summary>Closes the simulated device.</summary>
        public void StopEmulation()
        {
            if (EmulationWindow == null) return;
            Form window = EmulationWindow;
            // The property is cleared before Close. The FormClosed handler calls this method
            // again, finds null at the guard and returns, so Device_Close runs once.
            EmulationWindow = null;
            DeviceSimulation.Device_Close();
            emulateMode = false;
            window.Close();
        }

        /// <summary>Edits the master RS-485 settings that the project keeps; true when they were stored.</summary>
        public bool OpenMasterSettings()
        {
            using (var f = new MasterSettingsF())
            {
                f.baudID = MainDevice.RS485Baudrate;
                f.parity = MainDevice.RS485Parity;
                f.stopbits = MainDevice.RS485StopBits;
                f.responseTimeout = MainDevice.RS485Timeout;
                // On any result but OK, the device keeps its old RS-485 settings and nothing is
                // marked as changed.
                if (f.ShowDialog(this) != DialogResult.OK) return false;
                MainDevice.RS485Baudrate = f.baudID;
                MainDevice.RS485Parity = f.parity;
                MainDevice.RS485StopBits = f.stopbits;
                MainDevice.RS485Timeout = f.responseTimeout;
                MainVar.SetChanged(true);
                return true;
            }
        }

        private ToolStrip CreateScreenToolbar()
        {
            var bar = new ToolStrip { Name = "screenToolbar", Dock = DockStyle.Top, LayoutStyle = ToolStripLayoutStyle.Flow };
            var add = new ToolStripDropDownButton("Add");
            add.DropDownItems.Add(Resources.mnAddText, null, (s, e) => AddWidget(WidgetType.Text));
            add.DropDownItems.Add(Resources.mnAddButon, null, (s, e) => AddWidget(WidgetType.Button));
            add.DropDownItems.Add(Resources.mnAddButtonArray, null, (s, e) => AddWidget(WidgetType.ButtonArray));
            add.DropDownItems.Add(Resources.mnAddIcon, null, (s, e) => AddWidget(WidgetType.Icon));
            add.DropDownItems.Add(Resources.mnAddBar, null, (s, e) => AddWidget(WidgetType.Bar));
            add.DropDownItems.Add(Resources.mnAddSlider, null, (s, e) => AddWidget(WidgetType.Slider));
            add.DropDownItems.Add(Resources.mnAddSwitch, null, (s, e) => AddWidget(WidgetType.Switch));
            add.DropDownItems.Add(Resources.mnAddInput, null, (s, e) => AddWidget(WidgetType.Input));
            add.DropDownItems.Add(Resources.mnAddImageButton, null, (s, e) => AddWidget(WidgetType.ImageButton));
            bar.Items.Add(add);
            bar.Items.Add(Resources.mnDeleteSelected, null, (s, e) => DeleteSelectedWidgets());
            // Toolbar actions work on Device3.Current, the screen on view, not always on
            // MainDevice.
            bar.Items.Add(Resources.mnMoveForeground, null, (s, e) => Device3.Current.DisplayPanel.MoveSelectedToFront());
            bar.Items.Add(Resources.mnMoveBackground, null, (s, e) => Device3.Current.DisplayPanel.MoveSelectedToBack());
            bar.Items.Add(Resources.mnCopySelected, null, (s, e) => Device3.Current.DisplayPanel.CopySelected());
            bar.Items.Add(Resources.mnCutSelected, null, (s, e) => Device3.Current.DisplayPanel.CutSelected());
            bar.Items.Add(Resources.mnPasteSelected, null, (s, e) => Device3.Current.DisplayPanel.Paste());
            bar.Items.Add(new ToolStripSeparator());
            cbScreens.SelectedIndexChanged += (s, e) =>
            {
                // This handler skips the screen already shown. UpdateScreenList sets SelectedIndex
                // to the current screen, so the call in ShowScreen does not start ShowScreen
                // again.
                if (cbScreens.SelectedIndex >= 0 && cbScreens.SelectedIndex < Device3.Screens.Count && Device3.Screens[cbScreens.SelectedIndex] != Device3.Current)
                    ShowScreen(cbScreens.SelectedIndex);
            };
            bar.Items.Add(cbScreens);
            bar.Items.Add(new ToolStripButton("+") { ToolTipText = Resources.btAddScreenTt, Name = "btAddScreen" });
            // The handler goes to the item just added, found as the last in the strip.
            bar.Items[bar.Items.Count - 1].Click += (s, e) => AddAuxScreen();
            bar.Items.Add(new ToolStripButton("-") { ToolTipText = Resources.btDelScreenTt, Name = "btDelScreen" });
            bar.Items[bar.Items.Count - 1].Click += (s, e) => DeleteCurrentScreen(true);
            bar.Items.Add(Resources.mnCopyScreen, null, (s, e) => CopyCurrentScreen());
            bar.Items.Add(Resources.mnPasteScreen, null, (s, e) => PasteScreen());
            return bar;
        }

        private void UpdateScreenList()
        {
            cbScreens.Items.Clear();
            for (int i = 0; i < Device3.Screens.Count; i++)
                cbScreens.Items.Add(i == 0 ? Resources.lMainScreen : Resources.lAuxScreen + " " + i);
            // If Current is not in Screens, IndexOf gives -1 and the list shows no selection.
            cbScreens.SelectedIndex = Device3.Screens.IndexOf(Device3.Current);
        }

        public ViewElement AddWidget(WidgetType type)
        {
            return Device3.Current.DisplayPanel.AddNewWidget(type);
        }

        public void DeleteSelectedWidgets()
        {
            Device3.Current.DisplayPanel.DeleteSelected();
        }

        public void ShowScreen(int index)
        {
            Device3.Screens[index].ShowScreen();
            // The screen is made current and then selected before the list is rebuilt, so the list
            // marks the new screen.
            Device3.Screens[index].DisplayPanel.SelectScreen();
            UpdateScreenList();
        }

        /// <summary>Adds an auxiliary screen, up to MainVar.MAX_SCREEN_CNT screens.</summary>
        public Device3 AddAuxScreen()
        {
            // The +1 counts the main screen. With a limit of 8, an add is allowed at 6 auxiliary
            // screens (7 in all) and refused at 7 (8 in all).
            if (MainDevice.AuxScreenCount + 1 >= MainVar.MAX_SCREEN_CNT) return null;
            var screen = new Device3();
            screen.SetTheme(Config.Instance.DeviceTheme);
            screen.propertyGrid = propertyGrid;
            MainDevice.AddScreen(screen);
            screen.DisplayPanel.SelectScreen();
            UpdateScreenList();
            MainVar.SetChanged(true);
            return screen;
        }

        public void DeleteCurrentScreen(bool ask)
        {
            Device3 screen = Device3.Current;
            // The main screen can never be deleted.
            if (screen == MainDevice) return;
            // With ask false, the screen is deleted without a prompt.
            if (ask && MsgBox.Show(this, Resources.qDelAuxScreen, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            MainDevice.DeleteScreen(screen);
            // After a delete, the main screen becomes the one shown and selected.
            MainDevice.DisplayPanel.SelectScreen();
            UpdateScreenList();
        }

        public void CopyCurrentScreen()
        {
            // A reference to the screen is kept, not a copy. A later paste therefore takes that
            // screen's content as it is at paste time.
            MainVar.CopyDevice = Device3.Current;
            // The clipboard receives only the screen's index. PasteScreen reads
            // MainVar.CopyDevice, not the clipboard.
            Clipboard.SetData(MainVar.LeonisClipboardScreen, Device3.Screens.IndexOf(MainVar.CopyDevice));
        }

        /// <summary>Replaces the current screen's content with a copy of the copied screen.</summary>
        public void PasteScreen()
        {
            Device3 target = Device3.Current;
            // Paste does nothing when nothing was copied, when the source is the current screen,
            // or when the source screen has been deleted since.
            if (MainVar.CopyDevice == null || MainVar.CopyDevice == target || !Device3.Screens.Contains(MainVar.CopyDevice)) return;
            target.DisplayPanel.CopyFrom(MainVar.CopyDevice.DisplayPanel);
            target.DisplayPanel.SelectScreen();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Shortcuts act only while the Screen tab is shown and the property grid lacks focus.
            // Delete and Ctrl+C/X/V in grid fields still edit the text there.
            bool designing = tabs.SelectedTab == tabScreen && !propertyGrid.ContainsFocus;
            if (designing && Device3.Current != null)
            {
                DisplayPanel panel = Device3.Current.DisplayPanel;
                switch (keyData)
                {
                    // Returning true consumes the key. Other keys and other tabs fall through to
                    // the base handling.
                    case Keys.Delete: panel.DeleteSelected(); return true;
                    case Keys.Control | Keys.C: panel.CopySelected(); return true;
                    case Keys.Control | Keys.X: panel.CutSelected(); return true;
                    case Keys.Control | Keys.V: panel.Paste(); return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>Asks about unsaved changes; false when the user cancels.</summary>
        private bool AskToSaveChanges()
        {
            if (MainDevice == null || !MainDevice.Changed) return true;
            DialogResult r = MsgBox.Show(this, Resources.msgStoreChanges, Text, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (r == DialogResult.Cancel) return false;
            // No discards the changes. Yes saves, and the caller may continue only if SaveProject
            // succeeds; a cancelled name dialog or a failed write returns false.
            return r == DialogResult.No || SaveProject(false);
        }

        public void NewProject()
        {
            if (!AskToSaveChanges()) return;
            ClearProject();
        }

        private void ClearProject()
        {
            // The project is reset in this order: screens, then logic schemes, then file name,
            // selection, screen list and change flag.
            MainDevice.Clear();
            if (logicScheme != null) ClearLogicSchemes();
            projectFileName = null;
            MainDevice.DisplayPanel.SelectScreen();
            UpdateScreenList();
            MainVar.SetChanged(false);
        }

        private void OpenProject()
        {
            if (!AskToSaveChanges()) return;
            // The dialog starts in the folder of the last loaded or saved project.
            using (var dlg = new OpenFileDialog { Filter = Resources.cConfigFiles + " (*.lcfg)|*.lcfg|" + Resources.cAllFiles + " (*.*)|*.*", InitialDirectory = Config.Instance.CfgDir })
                if (dlg.ShowDialog(this) == DialogResult.OK) LoadProject(dlg.FileName);
        }

        /// <summary>Replaces the project with the one in the file.</summary>
        public bool LoadProject(string fileName)
        {
            try
            {
                // The current project is cleared before reading. If reading throws, the file name
                // and CfgDir lines are skipped and the error is shown.
                ClearProject();
                using (var sr = new StreamReader(fileName, Encoding.UTF8))
                    if (logicScheme != null) ProjectFile.Read(sr, r => SchemeReadFromStream(r, true));
                    else ProjectFile.Read(sr);
                projectFileName = fileName;
                // GetFullPath is applied first. For a bare name such as "proj.lcfg",
                // GetDirectoryName would otherwise give an empty string instead of the current
                // folder.
                Config.Instance.CfgDir = Path.GetDirectoryName(Path.GetFullPath(fileName));
                MainDevice.DisplayPanel.SelectScreen();
                UpdateScreenList();
                return true;
            }
            catch (Exception ex)
            {
                MsgBox.Show(this, Resources.msgLoadErr + ": " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private bool SaveProject(bool askName)
        {
            string fileName = projectFileName;
            // "Save as..." always asks for a name. A plain Save asks only while the project has no
            // file yet.
            if (askName || fileName == null)
            {
                using (var dlg = new SaveFileDialog { Filter = Resources.cConfigFiles + " (*.lcfg)|*.lcfg", InitialDirectory = Config.Instance.CfgDir })
                {
                    if (dlg.ShowDialog(this) != DialogResult.OK) return false;
                    fileName = dlg.FileName;
                }
            }
            return SaveProject(fileName);
        }

        /// <summary>Writes the project into the file.</summary>
        public bool SaveProject(string fileName)
        {
            try
            {
                // The file is overwritten. The project comes first and all schemes (index -1)
                // follow in the same file, which is the layout LoadProject reads back.
                using (var sw = new StreamWriter(fileName, false, Encoding.UTF8))
                {
                    ProjectFile.Write(sw);
                    if (logicScheme != null) SchemeWriteToStream(sw, -1);
                }
                projectFileName = fileName;
                Config.Instance.CfgDir = Path.GetDirectoryName(Path.GetFullPath(fileName));
                // The change flag is cleared only after the write has completed.
                MainVar.SetChanged(false);
                return true;
            }
            catch (Exception ex)
            {
                MsgBox.Show(this, Resources.msgSaveErr + ": " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        #endregion

        #region Logic scheme
        // The methods that name UserControlLogicScheme run only where it was created.
        private UserControlLogicScheme Scheme { get { return (UserControlLogicScheme)logicScheme; } }

        /// <summary>
        /// Each wrapper names the WPF type, so it is called only behind a logicScheme null check.
        /// Where WPF is absent, none of these methods is ever compiled.
        /// </summary>
        private ushort[] SerializeLogicSchemes() { return BinaryUIConfig.SerializeLogicSchemes(Scheme); }

        private void ClearLogicSchemes() { Scheme.ClearLogicScheme(); }

        private void SchemeUpdateUsedConfigStorageInfo(int regs) { Scheme.UpdateUsedConfigStorageInfo(regs); }

        private void SchemeUpdateUsedRAMInfo(string s) { Scheme.UpdateUsedRAMInfo(s); }

        private void SchemeUpdateDebugData(ushort[] data) { Scheme.UpdateDebugData(data); }

        private void SchemeUpdateStatusInfo(string s) { Scheme.UpdateStatusInfo(s); }

        /// <summary>Writes one scheme, or all of them for index -1.</summary>
        private void SchemeWriteToStream(StreamWriter sw, int index) { Scheme.WriteToStream(sw, "Logic_scheme", index); }

        /// <summary>Reads schemes: replacing all of them, or into new tabs.</summary>
        private void SchemeReadFromStream(StreamReader sr, bool replaceAll) { Scheme.ReadFromStream(sr, replaceAll); }

        /// <summary>Sends a real-time debug command over the active link; without one it does nothing.</summary>
        public void MainF_LogicScheme_RealTimeDebugSendCMD(List<ushort> cmd)
        {
            // The simulation link is tried first; with neither link open, the command is dropped.
            if (realTimeDebugForSimulation != null) realTimeDebugForSimulation.RealTimeDebugSendCMD(cmd);
            else if (realTimeDebugViaModbus != null) realTimeDebugViaModbus.RealTimeDebugSendCMD(cmd);
        }

        /// <summary>Shows the size of the schemes' device config.</summary>
        public void MainF_LogicScheme_UpdateUsedConfigStorage()
        {
            if (logicScheme == null) return;
            ushort[] cfg = SerializeLogicSchemes();
            // The scheme control gets the size in registers; the status label shows it in bytes,
            // twice as many.
            SchemeUpdateUsedConfigStorageInfo(cfg.Length);
            lblUsedLogicStorage.Text = Resources.lUsedConfigStorageInfoText + ": " + (cfg.Length * 2) + " bytes";
        }

        public void MainF_LogicScheme_Changed()
        {
            MainVar.SetChanged(true);
        }

        public void MainF_LogicScheme_NewBlockCreated(NodeViewModel node)
        {
            // A newly created block is shown in the property grid, so its settings can be edited
            // at once.
            propertyGrid.SelectedObject = node;
        }

        public void MainF_LogicScheme_BlockSelected(NodeViewModel node)
        {
            propertyGrid.SelectedObject = node;
        }

        public void MainF_LogicScheme_NoBlockSelected()
        {
            // With no block selected, the grid is emptied.
            propertyGrid.SelectedObject = null;
        }

        /// <summary>Opens the real-time debug link, the only one kept: the simulation while emulating, else Modbus with the connection settings.</summary>
        public void MainF_LogicScheme_RealTimeDebugInit()
        {
            // Both links are dropped first, which keeps at most one open.
            DropRealTimeDebugLinks();
            if (emulateMode)
                realTimeDebugForSimulation = new RealTimeDebugForSimulation();
            else
                realTimeDebugViaModbus = new RealTimeDebugViaModbus(new modbus(), Config.Instance.slaveId, Config.Instance.Broadcast, MainF_IsTCPchecked());
        }

        /// <summary>Starts real-time debug of a scheme, dropping the link when the start fails, or stops it and drops the link.</summary>
        public bool MainF_LogicScheme_RealTimeDebugOnOff(int scheme, bool on, int crc)
        {
            if (on)
            {
                // Without any open link, started is false.
                bool started = realTimeDebugForSimulation != null ? realTimeDebugForSimulation.RealTimeDebugStart(scheme, crc)
                    : realTimeDebugViaModbus != null && realTimeDebugViaModbus.RealTimeDebugStart(scheme, crc);
                // After a failed start no link remains, so a new init is needed before the next
                // start.
                if (!started) DropRealTimeDebugLinks();
                return started;
            }
            // Stopping with no link reports success. Otherwise the result is that of the link that
            // was open, and the link is dropped either way.
            bool stopped = true;
            if (realTimeDebugForSimulation != null) stopped = realTimeDebugForSimulation.RealTimeDebugStop();
            if (realTimeDebugViaModbus != null) stopped = realTimeDebugViaModbus.RealTimeDebugStop();
            DropRealTimeDebugLinks();
            return stopped;
        }

        private void DropRealTimeDebugLinks()
        {
            realTimeDebugForSimulation = null;
            realTimeDebugViaModbus = null;
        }

        /// <summary>Refreshes the used storage shortly after, when the device has taken the change.</summary>
        public void MainF_EnableTimerVisualCfgStatusInfo()
        {
            // This is called after a change the device must take up first. The storage labels
            // refresh about 500 ms later.
            timerVisualCfgStatusInfo.Start();
        }

        public void DisableMainPanelButtons()
        {
            // The chained assignment disables both the main menu and the screen toolbar.
            mainMenu.Enabled = screenToolbar.Enabled = false;
        }

        public void EnableMainPanelButtons()
        {
            mainMenu.Enabled = screenToolbar.Enabled = true;
        }

        public void MainF_LogicScheme_RealTimeDebugUsedRAMCallback(string s)
        {
            // Callbacks that arrive without a hosted scheme are ignored.
            if (logicScheme != null) SchemeUpdateUsedRAMInfo(s);
        }

        public void MainF_LogicScheme_RealTimeDebugNewDataCallback(ushort[] data)
        {
            if (logicScheme != null) SchemeUpdateDebugData(data);
        }

        public void MainF_LogicScheme_RealTimeDebugStatusInfoCallback(string s)
        {
            if (logicScheme != null) SchemeUpdateStatusInfo(s);
        }

        /// <summary>Writes one scheme into a file of its own.</summary>
        public void SaveSingleSchemeToFile(int index, string name)
        {
            // The dialog is pre-filled with the scheme's name and starts in the project folder.
            using (var dlg = new SaveFileDialog { Filter = Resources.cConfigFiles + " (*.lsch)|*.lsch", FileName = name, InitialDirectory = Config.Instance.CfgDir })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                using (var sw = new StreamWriter(dlg.FileName, false, Encoding.UTF8))
                    SchemeWriteToStream(sw, index);
            }
        }

        /// <summary>Reads a scheme file into a new scheme tab.</summary>
        public void LoadSingleSchemeFromFile()
        {
            using (var dlg = new OpenFileDialog { Filter = Resources.cConfigFiles + " (*.lsch)|*.lsch|" + Resources.cAllFiles + " (*.*)|*.*", InitialDirectory = Config.Instance.CfgDir })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                using (var sr = new StreamReader(dlg.FileName, Encoding.UTF8))
                    SchemeReadFromStream(sr, false);
            }
            // The storage refresh and change mark run only when a file was read; a cancelled
            // dialog returns before them.
            MainF_LogicScheme_UpdateUsedConfigStorage();
            MainF_LogicScheme_Changed();
        }
        #endregion

        #region Connection settings
        /// <summary>
        /// Config.baudid is an index into this list, so 0 is 230400 and 5 is 9600. Reordering the
        /// list changes what stored settings mean.
        /// </summary>
        private static readonly string[] Baudrates = { "230400", "115200", "57600", "38400", "19200", "9600", "4800", "2400", "1200", "600", "300", "100" };

        private Control CreateConnectionSettings()
        {
            var grid = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            var mode = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Fill };
            mode.Controls.AddRange(new Control[] { rbRTU, rbTcp });
            grid.Controls.Add(mode);
            grid.SetColumnSpan(mode, 2);
            // The list holds the ports present when the window was built. cbPort keeps the default
            // editable style, so a name can also be typed.
            cbPort.Items.AddRange(SerialPort.GetPortNames());
            cbBaud.Items.AddRange(Baudrates);
            // As with the baud rate, the stored value is the position in each list. For example,
            // databits 3 means "8" and stopbits 1 means "1.5".
            cbDataBits.Items.AddRange(new object[] { "5", "6", "7", "8" });
            cbParity.Items.AddRange(new object[] { "None", "Odd", "Even", "Mark", "Space" });
            cbStopBits.Items.AddRange(new object[] { "1", "1.5", "2" });
            AddRow(grid, Resources.lPort, cbPort);
            AddRow(grid, Resources.lBaud, cbBaud);
            AddRow(grid, Resources.lDataBits, cbDataBits);
            AddRow(grid, Resources.lParity, cbParity);
            AddRow(grid, Resources.lStopBits, cbStopBits);
            AddRow(grid, Resources.lIPAddr, edIpAddr);
            AddRow(grid, Resources.lIPPort, edIpPort);
            AddRow(grid, Resources.lSlaveAddr, edSlaveAdr);
            grid.Controls.Add(cbBroadcast);
            grid.SetColumnSpan(cbBroadcast, 2);
            // One handler is enough: radio buttons in the same panel switch each other, so every
            // mode change raises rbRTU.CheckedChanged.
            rbRTU.CheckedChanged += (s, e) => UpdateConnectionControls();
            var box = new GroupBox { Text = "Connection", Dock = DockStyle.Bottom, Height = 300 };
            box.Controls.Add(grid);
            return box;
        }

        private static void AddRow(TableLayoutPanel grid, string caption, Control edit)
        {
            // Each call fills one row of the two columns: the caption on the left, the editor
            // filling the right.
            edit.Dock = DockStyle.Fill;
            grid.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            grid.Controls.Add(edit);
        }

        private void UpdateConnectionControls()
        {
            // RTU enables the serial fields and disables the IP fields; TCP does the opposite.
            foreach (Control c in new Control[] { cbPort, cbBaud, cbDataBits, cbParity, cbStopBits })
                c.Enabled = rbRTU.Checked;
            edIpAddr.Enabled = edIpPort.Enabled = !rbRTU.Checked;
        }

        private static void SelectIndex(ComboBox cb, int index)
        {
            // A stored index outside the list, such as 12 for the 12 baud rates (valid 0 to 11),
            // leaves nothing selected instead of throwing.
            cb.SelectedIndex = index >= 0 && index < cb.Items.Count ? index : -1;
        }

        private void LoadConnectionSettings()
        {
            Config cfg = Config.Instance;
            rbRTU.Checked = !cfg.UseGateway;
            rbTcp.Checked = cfg.UseGateway;
            // The stored port name is restored as text, even if that port is not present now.
            cbPort.Text = cfg.ComName;
            SelectIndex(cbBaud, cfg.baudid);
            SelectIndex(cbDataBits, cfg.databits);
            SelectIndex(cbParity, cfg.parity);
            SelectIndex(cbStopBits, cfg.stopbits);
            edIpAddr.Text = cfg.IpAddr;
            edIpPort.Value = Math.Max(edIpPort.Minimum, Math.Min(edIpPort.Maximum, cfg.IpPort));
            edSlaveAdr.Value = Math.Min(edSlaveAdr.Maximum, cfg.slaveId);
            cbBroadcast.Checked = cfg.Broadcast;
            UpdateConnectionControls();
            // The save handlers are attached only after all values are set. Otherwise the first
            // assignment would write Config while the other controls still held their defaults.
            foreach (Control c in new Control[] { cbPort, cbBaud, cbDataBits, cbParity, cbStopBits, edIpAddr })
            {
                c.TextChanged += (s, e) => StoreConnectionSettings();
            }
            rbTcp.CheckedChanged += (s, e) => StoreConnectionSettings();
            cbBroadcast.CheckedChanged += (s, e) => StoreConnectionSettings();
            edIpPort.ValueChanged += (s, e) => StoreConnectionSettings();
            edSlaveAdr.ValueChanged += (s, e) => StoreConnectionSettings();
        }

        /// <summary>Writes the settings into Config, where the device dialogs read them.</summary>
        private void StoreConnectionSettings()
        {
            Config cfg = Config.Instance;
            cfg.UseGateway = rbTcp.Checked;
            cfg.ComName = cbPort.Text.Trim();
            // When nothing is selected, the index is -1 and the old value in Config is kept.
            if (cbBaud.SelectedIndex >= 0) cfg.baudid = cbBaud.SelectedIndex;
            if (cbDataBits.SelectedIndex >= 0) cfg.databits = cbDataBits.SelectedIndex;
            if (cbParity.SelectedIndex >= 0) cfg.parity = cbParity.SelectedIndex;
            if (cbStopBits.SelectedIndex >= 0) cfg.stopbits = cbStopBits.SelectedIndex;
            cfg.IpAddr = edIpAddr.Text.Trim();
            cfg.IpPort = (int)edIpPort.Value;
            // The cast to byte holds for the whole 0 to 247 range of the field.
            cfg.slaveId = (byte)edSlaveAdr.Value;
            cfg.Broadcast = cbBroadcast.Checked;
        }
        #endregion
    }
}

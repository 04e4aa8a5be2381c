/*
 * Runs the logic-scheme editor. Each scheme is a tab, up to 30 of them, and a trailing "+" tab
 * creates new ones. A palette tree lists block classes found by reflection, and they can be
 * dragged onto a scheme. Schemes are converted to and from a flat ushort register array for the
 * device, and to and from a line-based key=value text format for files. Both directions rebuild
 * nodes and connections through each tab's MainWindowViewModel. The shared _tabItems list is kept
 * ordered by scheme id with the "+" tab last, and tabDynamic.DataContext is rebound after each
 * change to it. While real-time debug is active, editing events are also sent as device commands
 * through MainForm.MainF, and incoming debug frames are written onto the connectors' DebugValue
 * text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NetworkModel;
using Utils;

namespace DownloadTool
{
    /// <summary>
    ///     Interaction logic for UserControlLogicScheme.xaml
    /// </summary>
    public partial class UserControlLogicScheme : UserControl
    {
        /// <summary>
        /// Cap on the number of schemes. getFirstFreeSchemeID returns -1 once the next free id
        /// would reach this value, which blocks both the "+" tab and loading a scheme from a file.
        /// </summary>
        public const int MAX_SCHEME_NUMBER = 30;
        /// <summary>
        /// Size in registers of the scratch buffer DeserializeConfig uses for string parameters.
        /// Block and scheme titles copy at most 127 registers into the same buffer.
        /// </summary>
        private const int MAX_STR_LEN = 3000;

        /// <summary>
        /// True while an interactive session with the device is open. It is set from MainForm's
        /// on/off result and decides whether editing handlers also send commands to the device.
        /// </summary>
        public bool realTimeDebugActive = false;

        /// <summary>
        /// Tag (scheme id) of the scheme currently shown, not its position in _tabItems. Debug
        /// placeholders and incoming debug frames are applied to the tab with this Tag.
        /// </summary>
        private int activeSchemeID = 0;
        /// <summary>
        /// Tabs bound to tabDynamic. AddTabItem inserts each scheme at the position equal to its
        /// id, so scheme tabs stay in id order with _tabAdd last, and loops use Count - 1 to skip
        /// that last tab.
        /// </summary>
        private List<TabItem> _tabItems;
        /// <summary>
        /// The "+" tab. Its Tag of -1 never matches a scheme id, and selecting it creates a new
        /// scheme in OnSelected.
        /// </summary>
        private TabItem _tabAdd;
        /// <summary>
        /// Tab to return to when creating a scheme from the "+" tab is refused at the cap.
        /// </summary>
        private Object _tabLastSelected;
        private BlocksTreeViewItem draggedItem;
        /// <summary>
        /// Filled by CopyNetworkEventHandler and read by PasteNetworkEventHandler. It stays null
        /// until the first copy, so pasting before any copy does nothing.
        /// </summary>
        private NetworkViewModel NetworkCopy;

        public UserControlLogicScheme()
        {
            try
            {
                InitializeComponent();
                // One palette category per call. Each call scans the assembly for block classes in
                // the namespace "DownloadTool.Blocks.<name>", and the order of these calls is the
                // order shown in the tree.
                TreeView1.Items.Add(CreateBlocksTreeView("AnalogIO"));
                TreeView1.Items.Add(CreateBlocksTreeView("Buttons"));
                TreeView1.Items.Add(CreateBlocksTreeView("Compare"));
                TreeView1.Items.Add(CreateBlocksTreeView("Communication"));
                TreeView1.Items.Add(CreateBlocksTreeView("Control"));
                TreeView1.Items.Add(CreateBlocksTreeView("Device"));
                TreeView1.Items.Add(CreateBlocksTreeView("DigitalIO"));
                TreeView1.Items.Add(CreateBlocksTreeView("Logic"));
                TreeView1.Items.Add(CreateBlocksTreeView("Math"));
                TreeView1.Items.Add(CreateBlocksTreeView("ModbusRTU"));
                TreeView1.Items.Add(CreateBlocksTreeView("ModbusTCP"));
                TreeView1.Items.Add(CreateBlocksTreeView("Regulation"));
                TreeView1.Items.Add(CreateBlocksTreeView("Script"));
                TreeView1.Items.Add(CreateBlocksTreeView("Time"));
                TreeView1.Items.Add(CreateBlocksTreeView("Tools"));
                TreeView1.Items.Add(CreateBlocksTreeView("Values"));

                _tabItems = new List<TabItem>();

                // The "+" tab goes into the list first, so the scheme tab added next is inserted
                // in front of it.
                _tabAdd = new TabItem();
                _tabAdd.Header = "+";
                _tabAdd.Tag = -1;
                _tabItems.Add(_tabAdd);

                // With Count 1 and index 0, AddTabItem inserts at position 0, which leaves the
                // list as [Scheme 1, +].
                _tabLastSelected = AddTabItem(0, "Scheme 1");

                tabDynamic.DataContext = _tabItems;
                tabDynamic.SelectedIndex = 0;

                UsedRAMInfoText.Text = Properties.Resources.lUsedRAMInfoText + ": ?%";
                DebugButton.Content = Properties.Resources.btDebugButtonConnect;

                // Zero registers used shows 0% until a real serialized size is reported.
                UpdateUsedConfigStorageInfo(0);
            }
            catch (Exception ex)
            {
                // Any failure during setup is only shown to the user; the control is still
                // created.
                MessageBox.Show(ex.Message);
            }
        }

        private void treeView_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // The drag carries whatever the tree currently has selected, which is normally
                    // the item the mouse press just selected.
                    draggedItem = (BlocksTreeViewItem)TreeView1.SelectedItem;
                    // Category nodes have no BlockType, so pressing on a category header and
                    // moving starts no drag.
                    if (draggedItem != null && draggedItem.BlockType != null)
                    {
                        var data = new DataObject();
                        // BlockType is itself a Type, so the format key here is the runtime class
                        // of that Type object and the payload is the block Type. A drop target has
                        // to ask for the same key.
                        var type = draggedItem.BlockType.GetType();
                        data.SetData(type, draggedItem.BlockType);
                        // DoDragDrop blocks until the drop completes or is cancelled. Any
                        // exception during the drag is swallowed.
                        DragDrop.DoDragDrop(this, data, DragDropEffects.Copy | DragDropEffects.Move);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Creates a scheme tab whose content is a new MainWindowViewModel wired to this control's
        /// handlers. Copy, paste, save, load, rename and block edits from any scheme therefore come
        /// back here, with the view model, node or parameter as sender. The tab's Tag holds the
        /// scheme id.
        /// </summary>
        public TabItem AddTabItem(int index, string name)
        {
            var newTab = new TabItem();
            newTab.Header = name;
            newTab.Tag = index;
            newTab.HeaderTemplate = tabDynamic.FindResource("TabHeader") as DataTemplate;
            newTab.Content = new MainWindowViewModel(BlockParameterChangeEventHandler, BlockTitleChangeEventHandler,
                CopyNetworkEventHandler, PasteNetworkEventHandler,
                SaveSchemeToFileEventHandler, LoadSchemeFromFileEventHandler, RenameSchemeEventHandler);
            // An index beyond the list appends the tab; otherwise it is inserted at that position.
            // For example, with [0, 1, +] (Count 3) and id 2, the tab is inserted at position 2,
            // just before "+".
            if (index > _tabItems.Count) _tabItems.Add(newTab);
            else _tabItems.Insert(index, newTab);

            return newTab;
        }

        /// <summary>
        /// Finds the lowest unused scheme id by comparing each position with the Tag at that
        /// position, relying on the id-ordered layout. For example, with tags [0, 1, 3, +],
        /// position 2 holds 3, so 2 is returned. With [0, 1, 2, +], the loop ends at 3, which is
        /// returned unless it equals MAX_SCHEME_NUMBER, in which case -1 is returned.
        /// </summary>
        private int getFirstFreeSchemeID()
        {
            var index = 0;
            for (index = 0; index < _tabItems.Count - 1; index++)
            {
                if (index != (int) _tabItems[index].Tag) return index;
            }

            // Reaching the cap means every id from 0 to 29 is in use, so no scheme can be added.
            if (index == MAX_SCHEME_NUMBER) return -1;
            return index;
        }

        /// <summary>
        /// Handles selection of any tab. Selecting "+" creates a scheme; selecting any other tab
        /// makes it the active scheme for debug display and for device commands.
        /// </summary>
        private void OnSelected(object sender, RoutedEventArgs e)
        {
            var tab = sender as TabItem;

            // IsLoaded keeps selection changes made during construction, such as SelectedIndex =
            // 0, from running this logic.
            if (tab != null && tab.Header != null && IsLoaded)
            {
                if (tab.Equals(_tabAdd))
                {
                    var id = getFirstFreeSchemeID();

                    if (id == -1)
                    {
                        MessageBox.Show(string.Format(
                            Properties.Resources.msgMaxSchemesNumber + " ({0}) " +
                            Properties.Resources.msgReached, MAX_SCHEME_NUMBER));
                        // BeginInvoke defers restoring the previous tab until the current
                        // selection change has finished, so the "+" tab does not stay selected.
                        Dispatcher.BeginInvoke(new Action(() => { tabDynamic.SelectedItem = _tabLastSelected; }));
                        return;
                    }

                    if (realTimeDebugActive)
                    {
                        // The device is told about the new scheme id before the tab exists
                        // locally.
                        var createDataToSend = new LogicSchemeRTDebugCreateScheme((ushort) id);
                        MainForm.MainF.MainF_LogicScheme_RealTimeDebugSendCMD(createDataToSend.dataToSend);
                        Debug.WriteLine("LogicSchemeRTDebugCreateScheme {0}\n", id);
                    }

                    // Unbinding and rebinding makes the tab control re-read the plain List, which
                    // raises no change notifications of its own.
                    tabDynamic.DataContext = null;
                    // The default title is "Scheme N" with N = id + 1. SerializeConfig recognizes
                    // exactly this form and stores 0xFFFF in place of the text.
                    var title = string.Format("Scheme {0}", id + 1);
                    var newTab = AddTabItem(id, title);
                    tabDynamic.DataContext = _tabItems;

                    _tabLastSelected = newTab;
                    // The new tab's Tag is the free id found above, so the active scheme becomes
                    // the new one.
                    activeSchemeID = (int) newTab.Tag;

                    MainForm.MainF.MainF_LogicScheme_UpdateUsedConfigStorage();
                    MainForm.MainF.MainF_LogicScheme_Changed();
                    // The new tab is selected later, once the current selection of "+" has been
                    // processed.
                    Dispatcher.BeginInvoke(new Action(() => { tabDynamic.SelectedItem = newTab; }));
                }
                else
                {
                    // Remembers the tab to fall back to if a later click on "+" is refused.
                    if (tabDynamic.SelectedItem != null) _tabLastSelected = tabDynamic.SelectedItem;
                    else _tabLastSelected = tabDynamic.Items[0];

                    activeSchemeID = (int) tab.Tag;
                    // Shows "-" on every connector of the selected scheme until debug values for
                    // it arrive.
                    RealTimeDebugSetSymbolForAll(activeSchemeID, "-");

                    if (realTimeDebugActive)
                    {
                        // The device is told which scheme is active, so the debug data it sends
                        // back belongs to the shown scheme.
                        var changeSchemeDataToSend = new LogicSchemeRTDebugChangeActiveScheme((ushort) activeSchemeID);
                        MainForm.MainF.MainF_LogicScheme_RealTimeDebugSendCMD(changeSchemeDataToSend.dataToSend);
                    }
                }
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The delete button's CommandParameter is read as a tab Tag, that is a scheme id, not
            // a list position.
            var tabID = (int) (sender as Button).CommandParameter;

            // The boxed int Tag is compared by value. SingleOrDefault gives null if no tab has
            // this id.
            var item = tabDynamic.Items.Cast<TabItem>().Where(i => i.Tag.Equals(tabID)).SingleOrDefault();
            if (item != null)
            {
                // Fewer than three entries means only one scheme tab remains beside "+", and the
                // last scheme is never removed.
                if (_tabItems.Count < 3)
                {
                    MessageBox.Show(Properties.Resources.msgCannotRemoveLastScheme);
                }
                else if (MessageBox.Show(
                        string.Format(
                            Properties.Resources.msgAreYouSureYouWantToRemoveTheLogicScheme + " '{0}'?",
                            item.Header.ToString()),
                        Properties.Resources.msgRemoveLogicScheme, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    //Last added item always is the selected when delete pressed (because of panel appearance)
                    var selectedItem = tabDynamic.SelectedItem as TabItem;

                    if (realTimeDebugActive)
                    {
                        // The device deletes the scheme by its id, before the tab is removed
                        // locally.
                        var deleteDataToSend =
                            new LogicSchemeRTDebugDeleteScheme((ushort) (int) item.Tag);
                        MainForm.MainF.MainF_LogicScheme_RealTimeDebugSendCMD(deleteDataToSend.dataToSend);
                        Debug.WriteLine("LogicSchemeRTDebugDeleteScheme {0}\n",
                            (ushort) (int) item.Tag);
                    }

                    // The plain List is rebound so the tab control shows it without the removed
                    // tab.
                    tabDynamic.DataContext = null;
                    _tabItems.Remove(item);
                    tabDynamic.DataContext = _tabItems;
                    // If nothing was selected, or the removed tab was the selected one, selection
                    // falls back to the first tab in the list.
                    if (selectedItem == null || selectedItem.Equals(item))
                    {
                        selectedItem = _tabItems[0];
                    }

                    // The active scheme id follows the tab that ends up selected.
                    activeSchemeID = (int) selectedItem.Tag;
                    tabDynamic.SelectedItem = selectedItem;
                    MainForm.MainF.MainF_LogicScheme_UpdateUsedConfigStorage();
                    MainForm.MainF.MainF_LogicScheme_Changed();
                }
            }
        }

        /// <summary>
        /// Rebuilds all schemes from the device register layout, which mirrors SerializeConfig. The
        /// layout is: a scheme count; then for each scheme its id, a title (0xFFFF for the
        /// default), a block count and the blocks; then a connection count and 4-register
        /// connections. Each block holds an id, a type, signed x and y, a title (0xFFFF for empty),
        /// a parameter count, and for each parameter a type register followed by its value.
        /// </summary>
        public void DeserializeConfig(ushort[] bin_config)
        {
            // A null array leaves the current schemes untouched.
            if (bin_config == null) return;

            try
            {
                tabDynamic.DataContext = null;
                // Clearing also removes _tabAdd, which is appended again after all schemes are
                // read.
                _tabItems.Clear();

                NodeViewModel new_node = null;
                var index = 0;
                // index is a running register cursor that every read below advances.
                var schemeTotal = bin_config[index++];
                var schemeId = 0;
                var schemeCount = 0;
                var tmpBlockTitleLength = 0;

                // Because this is a do-while, one scheme is read even when schemeTotal is 0.
                do
                {
                    schemeId = bin_config[index++];

                    // A fresh scratch buffer for each scheme, large enough for the longest string
                    // parameter read below.
                    var tmpTitleBuf = new ushort[MAX_STR_LEN];
                    var TitleText = "";

                    // 0xFFFF marks the default title, which is rebuilt from the id as "Scheme
                    // id+1".
                    if (bin_config[index] == 0xFFFF)
                    {
                        index++;
                        TitleText = "Scheme " + (schemeId + 1).ToString();
                    }
                    else
                    {
                        // Copies at most 127 registers, or fewer when the array ends sooner, so
                        // the copy never runs past the input.
                        tmpBlockTitleLength = 127;
                        if (bin_config.Length - index < 127)
                            tmpBlockTitleLength = bin_config.Length - index;
                        // Buffer.BlockCopy works in bytes, so register positions and counts are
                        // doubled.
                        Buffer.BlockCopy(bin_config, index * 2, tmpTitleBuf, 0,
                            tmpBlockTitleLength * 2);
                        TitleText = Common.makeTxtFromModbusRegs(tmpTitleBuf, 0);
                        // The cursor moves by half the text length plus one register. For example,
                        // a 7-character title advances 7 / 2 + 1 = 4 registers.
                        index += TitleText.Length / 2 + 1;
                    }

                    // The list was cleared, so ids arriving in ascending order each land at the
                    // end, before "+" is added back.
                    AddTabItem(schemeId, TitleText);

                    var blockCount = bin_config[index++];
                    for (var i = 0; i < blockCount; i++)
                    {
                        var blockId = bin_config[index++];
                        // The block type register is cast to the eBlockType enum, and its name is
                        // turned into a class name below.
                        var blockType = (NodeViewModel.eBlockType) bin_config[index++];
                        var text = blockType.ToString();
                        // The first underscore in the enum name becomes a dot and the namespace
                        // prefix is added. For example, "A_B" becomes "DownloadTool.Blocks.A.B", a
                        // class in one of the palette's category namespaces.
                        var underscoreIndex = text.IndexOf("_");
                        if (underscoreIndex >= 0)
                        {
                            text = text.Remove(underscoreIndex, 1);
                            text = text.Insert(underscoreIndex, ".");
                        }

                        text = text.Insert(0, "DownloadTool.Blocks.");
                        // Type.GetType with a plain name looks in the calling assembly and
                        // mscorlib, and gives null when nothing matches.
                        var type = Type.GetType(text);
                        // Coordinates are read as signed 16-bit values, so 0xFFFF becomes -1.
                        var pos = new Point((short) bin_config[index++], (short) bin_config[index++]);

                        var Title = "";
                        // 0xFFFF means the block has no title, and the empty string is kept.
                        if (bin_config[index] == 0xFFFF)
                        {
                            index++;
                        }
                        else
                        {
                            tmpBlockTitleLength = 127;
                            if (bin_config.Length - index < 127)
                                tmpBlockTitleLength = bin_config.Length - index;
                            Buffer.BlockCopy(bin_config, index * 2, tmpTitleBuf, 0,
                                tmpBlockTitleLength * 2);
                            Title = Common.makeTxtFromModbusRegs(tmpTitleBuf, 0);
                            index += Title.Length / 2 + 1;
                        }

                        // Locates the tab for this scheme by Tag, since the tab's position and its
                        // id can differ.
                        foreach (var t in _tabItems)
                        {
                            if ((int) t.Tag == schemeId)
                            {
                                // CreateNode builds the block with the stored id, which the
                                // connection lookups below use.
                                new_node =
                                    ((MainWindowViewModel) t.Content).CreateNode(
                                        type, pos, blockId, Title, false);
                                break;
                            }
                        }


                        //Parameters in protocol stored in block with less significant bytes first
                        var parameterCount = bin_config[index++];
                        // Parameters are matched by position: the k-th stored value goes to the
                        // node's k-th parameter.
                        for (var k = 0; k < parameterCount; k++)
                        {
                            // Each parameter value is preceded by a type register, which decides
                            // how many registers the value takes.
                            var parameterType = (eParameterType) bin_config[index++];


                            if (parameterType == eParameterType.System_String)
                            {
                                // A string may span up to MAX_STR_LEN registers, clamped to what
                                // remains in the array.
                                tmpBlockTitleLength = MAX_STR_LEN;
                                if (bin_config.Length - index < MAX_STR_LEN)
                                    tmpBlockTitleLength = bin_config.Length - index;
                                Buffer.BlockCopy(bin_config, index * 2, tmpTitleBuf, 0,
                                    tmpBlockTitleLength * 2);
                                var btext = Common.makeTxtFromModbusRegs(tmpTitleBuf, 0);

                                index += btext.Length / 2 + 1; //+1 is because of '/0' at the end
                                // The string is assigned to parameter k as read.
                                new_node.Parameters[k].Value = btext;
                            }
                            else if (parameterType == eParameterType.System_Single)
                            {
                                // Two registers, low one first, are copied into four bytes. On a
                                // little-endian machine, registers 0x0000, 0x3F80 give bytes 00 00
                                // 80 3F, which is 1.0f.
                                var bytes = new byte[4];
                                var buf = new ushort[2];
                                buf[0] = bin_config[index++];
                                buf[1] = bin_config[index++];
                                Buffer.BlockCopy(buf, 0, bytes, 0, 4);
                                var val = BitConverter.ToSingle(bytes, 0);
                                // The float is interpreted according to the parameter's current
                                // value type. A TimeSpan parameter takes the float as seconds, so
                                // 1.5 becomes 1.5 s. For any other type the two registers are
                                // consumed but nothing is assigned.
                                var tp = new_node.Parameters[k].Value.GetType();
                                if (tp.ToString() == "System.Single")
                                {
                                    new_node.Parameters[k].Value = val;
                                }
                                else if (tp.ToString() == "System.TimeSpan")
                                {
                                    var t = TimeSpan.FromSeconds(val);
                                    new_node.Parameters[k].Value = t;
                                }
                            }
                            else if (parameterType == eParameterType.System_UInt16)
                            {
                                // A plain UInt16 parameter takes the register directly. Any other
                                // type, which is expected to be an enum, gets the enum member with
                                // that numeric value.
                                var tp = new_node.Parameters[k].Value.GetType();
                                if (tp.ToString() == "System.UInt16")
                                {
                                    new_node.Parameters[k].Value = bin_config[index++];
                                }
                                else
                                {
                                    new_node.Parameters[k].Value = Enum.ToObject(tp, bin_config[index++]);
                                }
                            }
                        }
                    }

                    //Connections count
                    var connectionCount = bin_config[index++];
                    // Each connection is four registers: source block id, output index,
                    // destination block id and input index.
                    for (var l = 0; l < connectionCount; l++)
                    {
                        var srcNodeId = bin_config[index++];
                        var outConnectorIndex = bin_config[index++];
                        var dstNodeId = bin_config[index++];
                        var inConnectorIndex = bin_config[index++];
                        for (var m = 0; m < _tabItems.Count; m++)
                        {
                            if ((int) _tabItems[m].Tag == schemeId)
                            {
                                var connection = new ConnectionViewModel();
                                // Endpoints are resolved by block id within this scheme's nodes,
                                // then by connector position on that block.
                                connection.SourceConnector = FindBlockByID(
                                    ((MainWindowViewModel) _tabItems[m].Content).network.Nodes,
                                    srcNodeId).OutputConnectors[outConnectorIndex];
                                connection.DestConnector = FindBlockByID(
                                    ((MainWindowViewModel) _tabItems[m].Content).network.Nodes,
                                    dstNodeId).InputConnectors[inConnectorIndex];
                                ((MainWindowViewModel) _tabItems[m].Content).network.Connections.Add(connection);
                                break;
                            }
                        }
                    }

                    // The loop ends after schemeTotal schemes. Any registers after that are not
                    // read.
                    schemeCount++;
                } while (schemeCount < schemeTotal);

                // Makes sure at least one scheme tab exists before "+" is added back.
                if (_tabItems.Count == 0)
                {
                    AddTabItem(0, "Scheme 1");
                }

                _tabItems.Add(_tabAdd);
                tabDynamic.DataContext = _tabItems;
                // Selects the first scheme after a load.
                tabDynamic.SelectedIndex = 0;
            }
            catch
            {
                // Any failure partway through, such as reading past the array or a missing block,
                // throws away the partly built schemes and leaves one empty default scheme.
                ClearLogicScheme();
                MessageBox.Show(Properties.Resources.msgLoadErr);
            }
        }

        /// <summary>
        /// Builds the device register layout that DeserializeConfig reads, scheme by scheme in list
        /// order, skipping the trailing "+" tab.
        /// </summary>
        public ushort[] SerializeConfig()
        {
            var retVal = new List<ushort>();

            retVal.Add((ushort) (_tabItems.Count - 1)); //Add _tabAdd to list but no real _tabItem is created, -1 will compensate

            for (var i = 0; i < _tabItems.Count - 1; i++)
            {
                // The scheme id is written as its Tag.
                retVal.Add((ushort) (int) _tabItems[i].Tag);

                // A header equal to the generated default is stored as the single marker 0xFFFF.
                // For example, Tag 2 with header "Scheme 3" gives 0xFFFF, while "Pump" is stored
                // as text registers.
                var predefinedTitle = "Scheme " + (((int) _tabItems[i].Tag) + 1).ToString();
                if (predefinedTitle == _tabItems[i].Header.ToString())
                {
                    retVal.Add(0xFFFF);
                }
                else
                {
                    retVal.AddRange(Common.makeModbusRegsFromTxt(_tabItems[i].Header.ToString()));
                }


                //Add schemes nodes
                retVal.Add((ushort) (((MainWindowViewModel) _tabItems[i].Content).network.Nodes.Count));
                // Appends whatever each node's SerializeBlock returns, in Nodes order.
                for (var j = 0; j < ((MainWindowViewModel) _tabItems[i].Content).network.Nodes.Count; j++)
                {
                    retVal.AddRange(((MainWindowViewModel) _tabItems[i].Content).network.Nodes[j].SerializeBlock());
                }

                //Add connection count
                retVal.Add(
                    (ushort) (((MainWindowViewModel) _tabItems[i].Content).network.Connections.Count));


                //Add scheme connections
                //Because the device can only store input connections - save input connection only
                for (var j = 0; j < ((MainWindowViewModel) _tabItems[i].Content).network.Nodes.Count; j++)
                {
                    // Walking the input connectors writes each link once from its receiving end,
                    // taking only the first connection attached to each input, however many inputs
                    // one output feeds.
                    foreach (var ic in ((MainWindowViewModel) _tabItems[i].Content).network.Nodes[j].InputConnectors)
                    {
                        if (ic.IsConnectionAttached)
                            retVal.AddRange(ic.AttachedConnections[0].SerializeConnection());
                    }
                }
            }

            // The length of this array is what realTimeDebugStartStopManage reports as used
            // configuration storage.
            return retVal.ToArray();
        }

        /// <summary>
        /// Writes schemes as text sections. For each scheme there is a header "$&lt;sname&gt;
        /// #&lt;Tag&gt;" and a "Name=" line, then each node's own section, then "$Link_n" sections
        /// for links found through input connectors. A final "***" ends the block. Returns false on
        /// any write error.
        /// </summary>
        public bool WriteToStream(StreamWriter f, string sname, int index)
        {
            try
            {
                f.WriteLine("***** {0} *****", sname);
                f.WriteLine("${0}", sname);

                int start, end;
                // -1 writes every scheme except "+". Any other value is a list position, as given
                // by FindSchemeIndex, and writes just that scheme.
                if (index == -1)
                {
                    start = 0; //All schemes
                    end = _tabItems.Count - 1;
                }
                else
                {
                    start = index; //Single scheme
                    end = start + 1;
                }

                for (var k = start; k < end; k++)
                {
                    // ReadFromStream recognizes scheme headers by the "$Logic_scheme #" prefix
                    // followed by the Tag.
                    f.WriteLine("***** {0} *****", sname + " #" + _tabItems[k].Tag);
                    f.WriteLine("${0}", sname + " #" + _tabItems[k].Tag);
                    f.WriteLine("Name={0}", _tabItems[k].Header);

                    for (var j = 0;
                        j < ((MainWindowViewModel) _tabItems[k].Content).network.Nodes.Count;
                        j++)
                    {
                        ((MainWindowViewModel) _tabItems[k].Content).network.Nodes[j].WriteToStream(f);
                    }

                    // Link numbering starts again at 0 for each scheme.
                    var linkIndex = 0;
                    for (var i = 0; i < ((MainWindowViewModel) _tabItems[k].Content).network.Nodes.Count; i++)
                    {
                        var n_node = ((MainWindowViewModel) _tabItems[k].Content).network.Nodes[i];
                        foreach (var ic in n_node.InputConnectors)
                        {
                            if (ic.IsConnectionAttached)
                            {
                                f.WriteLine("***** Link_{0} *****", linkIndex);
                                f.WriteLine("$Link_{0}", linkIndex);
                                // Each link is written from the first connection attached to an
                                // input, as in SerializeConfig.
                                ic.AttachedConnections[0].WriteToStream(f);
                                linkIndex++;
                            }
                        }
                    }
                }

                // ReadFromStream stops reading at this terminator line.
                f.WriteLine("***");
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Linear search returning the first node with a matching ID, or null. Callers index into
        /// the result straight away.
        /// </summary>
        private NodeViewModel FindBlockByID(ImpObservableCollection<NodeViewModel> nodes, int id)
        {
            foreach (var InputNode in nodes)
            {
                if (InputNode.ID == id) return InputNode;
            }

            return null;
        }

        /// <summary>
        /// Resets the editor to a single empty "Scheme 1" plus the "+" tab and selects it.
        /// </summary>
        public void ClearLogicScheme()
        {
            tabDynamic.DataContext = null;
            _tabItems.Clear();
            AddTabItem(0, "Scheme 1");
            _tabItems.Add(_tabAdd);
            tabDynamic.DataContext = _tabItems;
            tabDynamic.SelectedIndex = 0;
        }

        /// <summary>
        /// Reads the text format written by WriteToStream. With clearExistingAndFullConfigLoad set,
        /// all schemes are replaced and keep the ids written in the file. Otherwise each scheme
        /// read is added under the first free id next to the existing ones. Lines are handled in
        /// order, so block property lines apply to the most recently created block.
        /// </summary>
        public bool ReadFromStream(StreamReader f, bool clearExistingAndFullConfigLoad)
        {
            try
            {
                tabDynamic.DataContext = null;
                // A partial load keeps the existing tabs, including "+", which is why "+" is only
                // appended again on a full load.
                if (clearExistingAndFullConfigLoad) _tabItems.Clear();

                var line = "";
                NodeViewModel new_node = null;

                // tabIndex is the id of the latest scheme header. Blocks and links that follow are
                // placed into that scheme.
                var tabIndex = 0;
                do
                {
                    line = f.ReadLine();
                    // Reading stops at the "***" terminator or at the end of the stream.
                    if (line == "***" || line == null)
                    {
                        break;
                    }

                    if (line.StartsWith("$Logic_scheme #"))
                    {
                        // "$Logic_scheme #" is 15 characters long, so "$Logic_scheme #3" yields id
                        // 3. A partial load ignores the stored id.
                        if (clearExistingAndFullConfigLoad) tabIndex = int.Parse(line.Substring(15).Trim());
                        else tabIndex = getFirstFreeSchemeID();

                        // The line after a scheme header is expected to be "Name=<title>".
                        line = f.ReadLine();
                        var kvtitle = line.Split('=');

                        // On a partial load, the free id is inserted at its own position, in front
                        // of "+".
                        AddTabItem(tabIndex, kvtitle[1]);
                    }

                    else if (line.StartsWith("$Block_"))
                    {
                        // "$Block_" is 7 characters, and the number after it becomes the node's
                        // ID.
                        var newNodeIndexInArray = int.Parse(line.Substring(7).Trim());
                        // The next four lines are read in a fixed order: type name, x, y and name,
                        // each as key=value.
                        line = f.ReadLine();
                        var KV_Type = line.Split('=');
                        // The type is resolved from the full name written in the file.
                        var blockType = Type.GetType(KV_Type[1]);

                        line = f.ReadLine();
                        var kvx = line.Split('=');
                        line = f.ReadLine();
                        var kvy = line.Split('=');
                        line = f.ReadLine();
                        var kvname = line.Split('=');

                        var pos = new Point(double.Parse(kvx[1]), double.Parse(kvy[1]));

                        // The block goes into the tab whose Tag matches the current scheme id.
                        for (var n = 0; n < _tabItems.Count; n++)
                        {
                            if ((int) _tabItems[n].Tag == tabIndex)
                            {
                                new_node =
                                    ((MainWindowViewModel) _tabItems[n].Content).CreateNode(
                                        blockType, pos, newNodeIndexInArray, kvname[1],
                                        false);
                                break;
                            }
                        }
                    }
                    else if (line.StartsWith("$Link_"))
                    {
                        // "$Link_" is 6 characters. The four lines that follow give source block,
                        // source connector, destination block and destination connector.
                        var i = int.Parse(line.Substring(6).Trim());
                        line = f.ReadLine();
                        var kvSrcNodeId = line.Split('=');
                        line = f.ReadLine();
                        var kvSrcConnectorId = line.Split('=');
                        line = f.ReadLine();
                        var kvDstNodeId = line.Split('=');
                        line = f.ReadLine();
                        var kvDstConnectorId = line.Split('=');

                        for (var n = 0; n < _tabItems.Count; n++)
                        {
                            if ((int) _tabItems[n].Tag == tabIndex)
                            {
                                var connection = new ConnectionViewModel();
                                var srcNodeID = int.Parse(kvSrcNodeId[1]);
                                var srcConnectorIndex = int.Parse(kvSrcConnectorId[1]);
                                var dstNodeID = int.Parse(kvDstNodeId[1]);
                                var dstConnectorIndex = int.Parse(kvDstConnectorId[1]);

                                // Endpoints are resolved by block ID in this scheme, then by
                                // connector position, as in DeserializeConfig.
                                connection.SourceConnector = FindBlockByID(
                                    ((MainWindowViewModel) _tabItems[n].Content).network.Nodes,
                                    srcNodeID).OutputConnectors[srcConnectorIndex];
                                connection.DestConnector = FindBlockByID(
                                    ((MainWindowViewModel) _tabItems[n].Content).network.Nodes,
                                    dstNodeID).InputConnectors[dstConnectorIndex];
                                ((MainWindowViewModel) _tabItems[n].Content).network.Connections.Add(connection);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Any other line with an '=' is treated as a property of the last created
                        // block. Splitting into at most two parts keeps any further '=' inside the
                        // value. Lines without '=', such as section banners, are ignored.
                        var kv = line.Split(new[] {'='}, 2);
                        if (kv.Length == 2)
                        {
                            var key = kv[0].Trim();
                            var val = kv[1].Trim();
                            // Keys that are not writable public properties of the block are
                            // skipped.
                            var prop = new_node.GetType().GetProperty(key);

                            if (prop != null && prop.CanWrite)
                            {
                                try
                                {
                                    // Enums are parsed by member name, TimeSpans by
                                    // TimeSpan.Parse, and other types through Convert.ChangeType.
                                    // A value that fails to convert is silently skipped.
                                    if (prop.PropertyType.IsEnum)
                                    {
                                        prop.SetValue(new_node, Enum.Parse(prop.PropertyType, val), null);
                                    }
                                    else if (prop.PropertyType == typeof(TimeSpan))
                                    {
                                        prop.SetValue(new_node, TimeSpan.Parse(val), null);
                                    }
                                    else
                                    {
                                        prop.SetValue(new_node, Convert.ChangeType(val, prop.PropertyType), null);
                                    }
                                }
                                catch (Exception exc)
                                {
                                }
                            }
                        }
                    }
                } while (line != "***");

                // A full load ends like DeserializeConfig: a default scheme if none was read, then
                // "+", then the first tab selected.
                if (clearExistingAndFullConfigLoad)
                {
                    if (_tabItems.Count == 0)
                    {
                        AddTabItem(0, "Scheme 1");
                    }

                    _tabItems.Add(_tabAdd);
                    tabDynamic.DataContext = _tabItems;
                    tabDynamic.SelectedIndex = 0;
                }
                else
                {
                    tabDynamic.DataContext = _tabItems;
                    // A free id was inserted at the position equal to that id, so selecting that
                    // index shows the newly loaded scheme.
                    tabDynamic.SelectedIndex = tabIndex;
                }

                return true;
            }
            catch
            {
                // On failure, a full load resets to one empty scheme. A partial load keeps
                // whatever tabs were already added and only rebinds the list.
                if (clearExistingAndFullConfigLoad) ClearLogicScheme();
                else tabDynamic.DataContext = _tabItems;
                return false;
            }
        }

        /// <summary>
        /// Writes the same text to every input and output connector of the scheme with this Tag.
        /// "-" is used when no debug data is shown and "?" when values are awaited.
        /// </summary>
        public void RealTimeDebugSetSymbolForAll(int schemeID, string s)
        {
            for (var i = 0; i < _tabItems.Count; i++)
            {
                if ((int) _tabItems[i].Tag == schemeID)
                {
                    for (var l = 0; l < ((MainWindowViewModel) _tabItems[i].Content).network.Nodes.Count; l++)
                    {
                        var n_node = ((MainWindowViewModel) _tabItems[i].Content).network.Nodes[l];
                        for (var j = 0; j < n_node.OutputConnectors.Count; j++)
                        {
                            n_node.OutputConnectors[j].DebugValue = s;
                        }

                        for (var k = 0; k < n_node.InputConnectors.Count; k++)
                        {
                            n_node.InputConnectors[k].DebugValue = s;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Only inputs with no attached connection are marked. Connected inputs get their values
        /// copied from the driving output in UpdateDebugData.
        /// </summary>
        private void RealTimeDebugSetSymbolForAllUnconnectedInputs(int schemeID, string s)
        {
            for (var i = 0; i < _tabItems.Count; i++)
            {
                if ((int) _tabItems[i].Tag == schemeID)
                {
                    for (var l = 0; l < ((MainWindowViewModel) _tabItems[i].Content).network.Nodes.Count; l++)
                    {
                        var n_node = ((MainWindowViewModel) _tabItems[i].Content).network.Nodes[l];
                        for (var k = 0; k < n_node.InputConnectors.Count; k++)
                        {
                            if (n_node.InputConnectors[k].AttachedConnections.Count == 0)
                                n_node.InputConnectors[k].DebugValue = s;
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Toggles the interactive session. Starting serializes the configuration, computes a CRC
        /// over it and asks MainForm to connect for the selected scheme. Stopping asks for
        /// confirmation if the Save button is enabled, then disconnects. Returns false only when
        /// the start is refused because of broadcast or the user declines to disconnect, even if
        /// the connection itself fails.
        /// </summary>
        public bool realTimeDebugStartStopManage()
        {
            if (!realTimeDebugActive)
            {
                // An interactive session cannot start while the broadcast setting is on.
                if (Config.Instance.Broadcast)
                {
                    MessageBox.Show(Properties.Resources.msgCanNotStartInteractiveDesignModeWhileBroadcastActive);
                    return false;
                }

                UpdateStatusInfo(Properties.Resources.lStatusInfoTextConnecting);
                // DoEvents and InvalidateVisual let the status text paint before the blocking work
                // below.
                System.Windows.Forms.Application.DoEvents();
                InvalidateVisual();
                Thread.Sleep(10);

                var serialized_config = SerializeConfig();
                // The storage indicator is refreshed with the size of the configuration just
                // built.
                if (serialized_config != null) UpdateUsedConfigStorageInfo(serialized_config.Length);
                // The register array is copied into bytes, two per register, for the CRC routine.
                var bytes = new byte[serialized_config.Length * 2];
                Buffer.BlockCopy(serialized_config, 0, bytes, 0, bytes.Length);
                var crcbuf = new byte[2];
                modbus.GetCRC(bytes, bytes.Length + 2, ref crcbuf);
                // The CRC is put together from crcbuf[1] as the high byte and crcbuf[0] as the low
                // byte. For example, {0x34, 0x12} gives 0x1234.
                var CRC16 = (ushort) ((crcbuf[1] << 8) + crcbuf[0]);

                MainForm.MainF.MainF_LogicScheme_RealTimeDebugInit();

                // The active scheme is taken from the selected tab's Tag, and it is the scheme the
                // device is asked to report on.
                activeSchemeID = (int) _tabItems[tabDynamic.SelectedIndex].Tag;
                // The session counts as active only if MainForm reports that the connection
                // succeeded.
                realTimeDebugActive =
                    MainForm.MainF.MainF_LogicScheme_RealTimeDebugOnOff(activeSchemeID, true, CRC16);
                if (realTimeDebugActive)
                    UpdateStatusInfo(Properties.Resources.lStatusInfoTextApplyingConnected);
                else UpdateStatusInfo(Properties.Resources.lStatusInfoTextApplyingConnectionFail);

                MainForm.MainF.MainF_EnableTimerVisualCfgStatusInfo();
            }
            else
            {
                // An enabled Save button is taken to mean the changes are not yet stored
                // permanently on the device. Answering No keeps the session open.
                if (SaveConfigButton.IsEnabled)
                {
                    if (MessageBox.Show(
                            Properties.Resources
                                .msgChangesWereNotSavedPermanentlyOnDeviceAreYouSureYouWantToDisconnect,
                            Properties.Resources.msgInteractiveDesignMode, MessageBoxButton.YesNo) ==
                        MessageBoxResult.No)
                    {
                        return false;
                    }
                }

                UpdateStatusInfo(Properties.Resources.lStatusInfoTextDisconnecting);
                Mouse.OverrideCursor = Cursors.Wait;
                System.Windows.Forms.Application.DoEvents();
                InvalidateVisual();
                Thread.Sleep(10);
                // Turning the session off passes -1 for both the scheme and the CRC.
                MainForm.MainF.MainF_LogicScheme_RealTimeDebugOnOff(-1, false, -1);
                Mouse.OverrideCursor = null;
                UpdateStatusInfo(Properties.Resources.lStatusInfoTextApplyingDisconnected);
                MainForm.MainF.MainF_EnableTimerVisualCfgStatusInfo();
                realTimeDebugActive = false;
            }

            // Updates the debug button, the placeholders and the main panel buttons to match the
            // state the toggle ended in.
            if (realTimeDebugActive)
            {
                RealTimeDebugSetSymbolForAll(activeSchemeID, "?");
                DebugButton.Content = Properties.Resources.btDebugButtonDisconnect;
                MainForm.MainF.DisableMainPanelButtons();
            }
            else
            {
                RealTimeDebugSetSymbolForAll(activeSchemeID, "-");

                UsedRAMInfoText.Text = Properties.Resources.lUsedRAMInfoText + ": ?%";
                DebugButton.Content = Properties.Resources.btDebugButtonConnect;
                MainForm.MainF.EnableMainPanelButtons();
                // The Save button is disabled once no session is active.
                SaveConfigButton.IsEnabled = false;
            }

            return true;
        }

        private void DebugButton_Click(object sender, RoutedEventArgs e)
        {
            realTimeDebugStartStopManage();
        }

        private void SaveConfigButton_Click(object sender, RoutedEventArgs e)
        {
            if (realTimeDebugActive)
            {
                // Sends the save command with argument 0. Nothing is sent while disconnected.
                var saveConfigToDataSend = new LogicSchemeRTDebugSaveConfig(0);
                MainForm.MainF.MainF_LogicScheme_RealTimeDebugSendCMD(saveConfigToDataSend.dataToSend);
            }
        }

        public void UpdateStatusInfo(string str)
        {
            StatusInfoText.Text = str;
        }

        public void EnableUI(bool en)
        {
            // Disabling the UI only shows the wait cursor. Enabling it clears the override.
            if (!en) Mouse.OverrideCursor = Cursors.Wait;
            else Mouse.OverrideCursor = null;
        }

        public void EnableDebugButton(bool en)
        {
            DebugButton.IsEnabled = en;
        }

        public int GetActiveSchemeID()
        {
            return activeSchemeID;
        }

        public void UpdateUsedRAMInfo(string str)
        {
            UsedRAMInfoText.Text = Properties.Resources.lUsedRAMInfoText + ": " + str + "%";
        }

        /// <summary>
        /// The configuration size is shown against 10000 registers. For example, 2500 registers
        /// shows 25%.
        /// </summary>
        public void UpdateUsedConfigStorageInfo(int currentSizeInRegs)
        {
            float maxSize = 10000;
            var currentUsedInPercentage = 100d / maxSize * currentSizeInRegs;
            UsedConfigStorageInfoText.Text = Properties.Resources.lUsedConfigStorageInfoText + ": " +
                                             currentUsedInPercentage + "%";
        }

        /// <summary>
        /// Applies a debug frame to the active scheme. The frame layout is: a scheme id, then
        /// repeated blocks of a block id, a bitmask of valid outputs, and two registers of float
        /// data for each set bit, in output order.
        /// </summary>
        public void UpdateDebugData(ushort[] data)
        {
            for (var n = 0; n < _tabItems.Count; n++)
            {
                if ((int) _tabItems[n].Tag == activeSchemeID)
                {
                    // The frame is ignored while the user is drawing a connection in the active
                    // scheme.
                    if (((MainWindowViewModel) _tabItems[n].Content).ConnectionCreationInProgress) return;
                    break;
                }
            }

            var index = 0;
            var recvSchemeID = data[index++];
            // Frames for a scheme other than the selected tab are dropped.
            if ((int) _tabItems[tabDynamic.SelectedIndex].Tag != recvSchemeID)
                return;

            // Unconnected inputs get "?" because no output below will write a value into them.
            RealTimeDebugSetSymbolForAllUnconnectedInputs(activeSchemeID, "?");

            while (index < data.Length)
            {
                var blockId = data[index++];
                NodeViewModel foundNode = null;
                for (var n = 0; n < _tabItems.Count; n++)
                {
                    if ((int) _tabItems[n].Tag == activeSchemeID)
                    {
                        foundNode =
                            FindBlockByID(((MainWindowViewModel) _tabItems[n].Content).network.Nodes,
                                blockId);
                        break;
                    }
                }

                // An unknown block ends parsing, since its output count, and so the length of its
                // data, cannot be known.
                if (foundNode == null) return;

                // Bit i set means output i has a float value in the frame. For example, mask 0b101
                // on three outputs reads four registers, for outputs 0 and 2, and marks output 1
                // "?".
                var validValuesStatusBitmask = data[index++];
                for (var i = 0; i < foundNode.OutputConnectors.Count; i++)
                {
                    if ((validValuesStatusBitmask & (1 << i)) != 0)
                    {
                        var bytes = new byte[4];
                        var buf = new ushort[2];
                        buf[0] = data[index++];
                        buf[1] = data[index++];
                        Buffer.BlockCopy(buf, 0, bytes, 0, 4);
                        var value = BitConverter.ToSingle(bytes, 0).ToString();
                        // The value text comes from float.ToString, so it follows the current
                        // culture's number format.
                        foundNode.OutputConnectors[i].DebugValue = value;

                        // Each connected destination input shows the same value as the output that
                        // drives it.
                        for (var p = 0; p < foundNode.OutputConnectors[i].AttachedConnections.Count; p++)
                        {
                            var connection = foundNode.OutputConnectors[i].AttachedConnections[p];
                            connection.DestConnector.DebugValue = value;
                        }
                    }
                    else
                    {
                        foundNode.OutputConnectors[i].DebugValue = "?";
                        for (var p = 0; p < foundNode.OutputConnectors[i].AttachedConnections.Count; p++)
                        {
                            var connection = foundNode.OutputConnectors[i].AttachedConnections[p];
                            connection.DestConnector.DebugValue = "?";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when a block's title changes. During a session the new name is sent as registers
        /// with the block ID. Storage and change tracking are refreshed in either case.
        /// </summary>
        public void BlockTitleChangeEventHandler(Object sender, EventArgs e)
        {
            if (realTimeDebugActive)
            {
                var cnode = (NodeViewModel) sender;

                var newName = cnode.Name;
                var newUNIChangenameDataBuffer = Common.makeModbusRegsFromTxt(newName);
                var unilogicchangenameToDataSend = new LogicSchemeRTDebugChangeBlockTitle((ushort) cnode.ID,
                    newUNIChangenameDataBuffer);
                MainForm.MainF.MainF_LogicScheme_RealTimeDebugSendCMD(unilogicchangenameToDataSend.dataToSend);
            }

            MainForm.MainF.MainF_LogicScheme_UpdateUsedConfigStorage();
            MainForm.MainF.MainF_LogicScheme_Changed();
        }

        /// <summary>
        /// Called when a block parameter changes. During a session it sends the block ID, the
        /// parameter type, the parameter's position and the serialized value. Storage and change
        /// tracking are refreshed in either case.
        /// </summary>
        public void BlockParameterChangeEventHandler(Object sender, EventArgs e)
        {
            if (realTimeDebugActive)
            {
                var param = (ParameterViewModel) sender;
                ushort[] serializedParameter = Common.SerializeParameter(param.Value, out string typeName);
                // If the type name is not an eParameterType member, TryParse leaves parameterType
                // at its default of 0.
                System.Enum.TryParse(typeName, out eParameterType parameterType);
                var paramIndex = 0;
                // Finds the parameter's position by reference. If it is not found, paramIndex ends
                // equal to Count.
                for (paramIndex = 0; paramIndex < param.Parent.Parameters.Count; paramIndex++)
                {
                    if (param.Parent.Parameters[paramIndex] == param)
                    {
                        break;
                    }
                }

                var paramToDataSend = new LogicSchemeRTDebugChangeBlockParam((ushort) param.Parent.ID,
                    (ushort) parameterType, (ushort) paramIndex, serializedParameter);
                MainForm.MainF.MainF_LogicScheme_RealTimeDebugSendCMD(paramToDataSend.dataToSend);
            }

            MainForm.MainF.MainF_LogicScheme_UpdateUsedConfigStorage();
            MainForm.MainF.MainF_LogicScheme_Changed();
        }

        /// <summary>
        /// Copying is refused during a session. The copy records the source scheme's nodes and
        /// connections so that paste can rebuild them.
        /// </summary>
        public void CopyNetworkEventHandler(Object sender, EventArgs e)
        {
            if (realTimeDebugActive) return;
            NetworkCopy = new NetworkViewModel();
            NetworkCopy.Nodes.AddRange(((MainWindowViewModel) sender).network.Nodes);
            NetworkCopy.Connections.AddRange(((MainWindowViewModel) sender).network.Connections);
        }

        /// <summary>
        /// Pastes only into an empty scheme and only outside a session. The target is the selected
        /// tab, not the sender.
        /// </summary>
        public void PasteNetworkEventHandler(Object sender, EventArgs e)
        {
            if (realTimeDebugActive) return;
            if (NetworkCopy == null) return;

            if (((MainWindowViewModel) _tabItems[tabDynamic.SelectedIndex].Content).network.Nodes.Count > 0)
            {
                MessageBox.Show(Properties.Resources.msgSchemeNotEmpty);
                return;
            }

            foreach (var new_node in NetworkCopy.Nodes)
            {
                // New nodes reuse the copied IDs, names and positions, so the ID lookups for
                // connections below find the new nodes.
                var node =
                    ((MainWindowViewModel) _tabItems[tabDynamic.SelectedIndex].Content).CreateNode(
                        new_node.GetType(),
                        new Point(new_node.X, new_node.Y), new_node.ID, new_node.Name, false);
                // Parameter values are copied by position, since the new node is of the same type
                // as the copied one.
                for (var j = 0; j < node.Parameters.Count; j++)
                {
                    node.Parameters[j].Value = new_node.Parameters[j].Value;
                }
            }

            foreach (var connection in NetworkCopy.Connections)
            {
                var tmpConnection = new ConnectionViewModel();
                // Each endpoint is reduced to a block ID and a connector position on the original
                // block, then mapped onto the new block with the same ID.
                var srcNodeID = connection.SourceConnector.ParentNode.ID;
                var srcConnectorIndex = 0;
                for (srcConnectorIndex = 0;
                    srcConnectorIndex < connection.SourceConnector.ParentNode.OutputConnectors.Count;
                    srcConnectorIndex++)
                {
                    if (connection.SourceConnector.ParentNode.OutputConnectors[srcConnectorIndex] ==
                        connection.SourceConnector)
                    {
                        break;
                    }
                }

                var dstNodeID = connection.DestConnector.ParentNode.ID;
                var dstConnectorIndex = 0;
                for (dstConnectorIndex = 0;
                    dstConnectorIndex < connection.DestConnector.ParentNode.InputConnectors.Count;
                    dstConnectorIndex++)
                {
                    if (connection.DestConnector.ParentNode.InputConnectors[dstConnectorIndex] ==
                        connection.DestConnector)
                    {
                        break;
                    }
                }

                // The rebuilt connection joins the matching connectors of the pasted nodes.
                tmpConnection.SourceConnector = FindBlockByID(
                    ((MainWindowViewModel) _tabItems[tabDynamic.SelectedIndex].Content).network.Nodes,
                    srcNodeID).OutputConnectors[srcConnectorIndex];
                tmpConnection.DestConnector = FindBlockByID(
                    ((MainWindowViewModel) _tabItems[tabDynamic.SelectedIndex].Content).network.Nodes,
                    dstNodeID).InputConnectors[dstConnectorIndex];
                ((MainWindowViewModel) _tabItems[tabDynamic.SelectedIndex].Content).network.Connections.Add(tmpConnection);
            }
        }

        /// <summary>
        /// Returns the list position of the tab holding this view model, not its Tag. If no tab
        /// holds it, 0 is returned.
        /// </summary>
        private int FindSchemeIndex(MainWindowViewModel model)
        {
            var retVal = 0;
            for (var i = 0; i < _tabItems.Count; i++)
            {
                if (model == (MainWindowViewModel) _tabItems[i].Content)
                {
                    retVal = i;
                    break;
                }
            }

            return retVal;
        }

        public void SaveSchemeToFileEventHandler(Object sender, EventArgs e)
        {
            // The list position and header are passed on, which matches the single-scheme index
            // that WriteToStream expects.
            var index = FindSchemeIndex((MainWindowViewModel) sender);
            MainForm.MainF.SaveSingleSchemeToFile(index, _tabItems[index].Header.ToString());
        }

        /// <summary>
        /// Loading from a file is refused during a session or when no free scheme id remains.
        /// MainForm performs the actual load.
        /// </summary>
        public void LoadSchemeFromFileEventHandler(Object sender, EventArgs e)
        {
            if (realTimeDebugActive)
            {
                MessageBox.Show(Properties.Resources.msgCanNotLoadSchemeWhileInteractiveDesignModeActive);
                return;
            }

            var id = getFirstFreeSchemeID();

            if (id == -1)
            {
                MessageBox.Show(string.Format(Properties.Resources.msgMaxSchemesNumber + " ({0}) " +
                                              Properties.Resources.msgReached, MAX_SCHEME_NUMBER));
            }
            else MainForm.MainF.LoadSingleSchemeFromFile();
        }

        /// <summary>
        /// Renames a scheme through an input box. During a session the new title is also sent to
        /// the device under the scheme's Tag.
        /// </summary>
        public void RenameSchemeEventHandler(Object sender, EventArgs e)
        {
            var index = FindSchemeIndex((MainWindowViewModel) sender);
            var title = Microsoft.VisualBasic.Interaction.InputBox(Properties.Resources.msgLogicSchemeNameChange, Properties.Resources.msgEnterNewSchemeName, _tabItems[index].Header.ToString());
            // The input box returns an empty string when cancelled, and that leaves the name
            // unchanged.
            if (title == "") return;

            // A name equal to "Scheme N" for the tab's own id is serialized as the default marker
            // again.
            _tabItems[index].Header = title;
            MainForm.MainF.MainF_LogicScheme_UpdateUsedConfigStorage();
            MainForm.MainF.MainF_LogicScheme_Changed();
            if (!realTimeDebugActive) return;
            var buf = Common.makeModbusRegsFromTxt(title);
            var renameDataToSend = new LogicSchemeRTDebugChangeSchemeTitle((ushort) (int) _tabItems[index].Tag, buf);
            MainForm.MainF.MainF_LogicScheme_RealTimeDebugSendCMD(renameDataToSend.dataToSend);
            Debug.WriteLine("LogicSchemeRTDebugChangeSchemeTitle id:{0}, title:{1}\n", index, title);
        }

        /// <summary>
        /// A palette tree node. Category nodes have only a Title and children; leaf nodes also
        /// carry the block Type used for dragging.
        /// </summary>
        public class BlocksTreeViewItem
        {
            public BlocksTreeViewItem()
            {
                Items = new ObservableCollection<BlocksTreeViewItem>();
            }

            public string Title { get; set; }
            public Type BlockType { get; set; }

            public ObservableCollection<BlocksTreeViewItem> Items { get; set; }

            /// <summary>
            /// Replaces Items with a new collection ordered by Title rather than sorting the
            /// existing one in place.
            /// </summary>
            public void Sort()
            {
                Items = new ObservableCollection<BlocksTreeViewItem>(Items.OrderBy(c => c.Title));
            }
        }

        /// <summary>
        /// Builds one palette category. Its title is localized where a resource exists, and its
        /// children are the classes in "DownloadTool.Blocks.&lt;name&gt;" that expose a public
        /// UIName field, sorted by that field's text.
        /// </summary>
        private BlocksTreeViewItem CreateBlocksTreeView(string name)
        {
            var txt = name;
            // Names without a case here, such as "ModbusTCP", keep the raw name as their title.
            switch (name)
            {
                case "AnalogIO":
                    txt = Properties.Resources.nodeAnalogIO;
                    break;
                case "Buttons":
                    txt = Properties.Resources.nodeButtons;
                    break;
                case "Compare":
                    txt = Properties.Resources.nodeCompare;
                    break;
                case "Communication":
                    txt = Properties.Resources.nodeCommunication;
                    break;
                case "Control":
                    txt = Properties.Resources.nodeControl;
                    break;
                case "Device":
                    txt = Properties.Resources.nodeDevice;
                    break;
                case "DigitalIO":
                    txt = Properties.Resources.nodeDigitalIO;
                    break;
                case "Logic":
                    txt = Properties.Resources.nodeLogic;
                    break;
                case "Math":
                    txt = Properties.Resources.nodeMath;
                    break;
                case "ModbusRTU":
                    txt = Properties.Resources.nodeModbusRTU;
                    break;
                case "Regulation":
                    txt = Properties.Resources.nodeRegulation;
                    break;
                case "Script":
                    txt = Properties.Resources.nodeScript;
                    break;
                case "Time":
                    txt = Properties.Resources.nodeTime;
                    break;
                case "Tools":
                    txt = Properties.Resources.nodeTools;
                    break;
                case "Values":
                    txt = Properties.Resources.nodeValues;
                    break;
            }

            var tvi = new BlocksTreeViewItem {Title = txt};
            var Namespace = "DownloadTool.Blocks." + name;
            // Only classes whose namespace matches exactly are taken, so classes in deeper nested
            // namespaces are not included.
            var types = from t in Assembly.GetExecutingAssembly().GetTypes()
                where t.IsClass && t.Namespace == Namespace
                select t;

            foreach (var myType in types)
            {
                // Classes without a public UIName field are left out of the palette.
                var uiNameField = myType.GetField("UIName");
                if (uiNameField != null)
                {
                    var v = uiNameField.GetValue(myType).ToString();
                    tvi.Items.Add(new BlocksTreeViewItem {Title = v, BlockType = myType});
                }
            }

            // Children are shown in alphabetical order of their UI names.
            tvi.Sort();
            return tvi;
        }
    }
}

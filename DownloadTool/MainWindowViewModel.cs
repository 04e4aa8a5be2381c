/*
 * Holds the editor state behind the scheme canvas: the node and connection collections, the zoom
 * and scroll values the view binds to, and the host callbacks given at construction. A connection
 * drag runs as ConnectionDragStarted, then repeated ConnectionDragging calls with
 * QueryConnnectionFeedback while hovering, then ConnectionDragCompleted;
 * ConnectionCreationInProgress stays true from start to completion. Each edit that reaches the
 * scheme builds a command object from block IDs, pin indexes or coordinates and passes its
 * dataToSend to the host form, then marks the scheme changed. A pin index is a connector's
 * position in its node's OutputConnectors or InputConnectors list. Block creation, selection and
 * title or parameter edits are reported back to the host form through MainForm.MainF.
 */
using DownloadTool.Blocks.Script;
using NetworkModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Utils;

namespace DownloadTool
{
    public class MainWindowViewModel : AbstractModelBase
    {
        /// <summary>
        /// Public backing field of Network; assigning it directly skips the change notification
        /// that the Network setter raises.
        /// </summary>
        public NetworkViewModel network = null;

        /// <summary>
        /// Starting values: scale 1 is unzoomed, zero offsets start at the top-left, the content
        /// extent begins at 1000 by 1000, and the viewport size stays 0 until assigned.
        /// </summary>
        private double contentScale = 1;
        private double contentOffsetX = 0;
        private double contentOffsetY = 0;
        private double contentWidth = 1000;
        private double contentHeight = 1000;
        private double contentViewportWidth = 0;
        private double contentViewportHeight = 0;

        /// <summary>
        /// Set by ConnectionDragStarted and cleared first in ConnectionDragCompleted, whatever the
        /// outcome of the drop.
        /// </summary>
        public bool ConnectionCreationInProgress = false;
        /// <summary>
        /// Stored by the constructor and handed to every node that CreateNode builds, so parameter
        /// and title edits on any block reach the host.
        /// </summary>
        event EventHandler<EventArgs> blockParameterChangeEventHandler;
        event EventHandler<EventArgs> blockTitleChangeEventHandler;

        #region Constructors

        /// <summary>
        /// The network is created before any handler is stored, so Network is never null once
        /// construction ends; the five host callbacks become the events raised by the matching
        /// command methods, with this model as sender.
        /// </summary>
        public MainWindowViewModel(EventHandler<EventArgs> blockParameterChangeEH, EventHandler<EventArgs> blockTitleChangeEH,
            EventHandler<EventArgs> CopyNetworkEH, EventHandler<EventArgs> PasteNetworkEH, EventHandler<EventArgs> SaveSchemeToFileEH, EventHandler<EventArgs> LoadSchemeFromFileEH,
            EventHandler<EventArgs> RenameSchemeEH)
        {
            CreateNetwork();
            blockParameterChangeEventHandler = blockParameterChangeEH;
            blockTitleChangeEventHandler = blockTitleChangeEH;

            this.CopyNetworkEventHandler = CopyNetworkEH;
            this.PasteNetworkEventHandler = PasteNetworkEH;
            this.SaveSchemeToFileEventHandler = SaveSchemeToFileEH;
            this.LoadSchemeFromFileEventHandler = LoadSchemeFromFileEH;

            this.RenameSchemeEventHandler = RenameSchemeEH;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the network.
        /// </summary>
        public NetworkViewModel Network
        {
            get { return this.network; }
            // Raises change notification so bindings pick up a replaced network.
            set { this.network = value; OnPropertyChanged("Network"); }
        }

        /// <summary>
        /// Gets or sets the content zoom/scale.
        /// </summary>
        public double ContentScale
        {
            get { return this.contentScale; }
            set { this.contentScale = value; OnPropertyChanged("ContentScale"); }
        }

        /// <summary>
        /// Gets or sets the content horizontal scroll position.
        /// </summary>
        public double ContentOffsetX
        {
            get { return this.contentOffsetX; }
            set { this.contentOffsetX = value; OnPropertyChanged("ContentOffsetX"); }
        }

        /// <summary>
        /// Gets or sets the content vertical scroll position.
        /// </summary>
        public double ContentOffsetY
        {
            get { return this.contentOffsetY; }
            set { this.contentOffsetY = value; OnPropertyChanged("ContentOffsetY"); }
        }

        /// <summary>
        /// These setters raise change notification on every assignment, even when the value is the
        /// same.
        /// </summary>
        public double ContentWidth { get => contentWidth; set { contentWidth = value; OnPropertyChanged("ContentWidth"); } }
        public double ContentHeight { get => contentHeight; set { contentHeight = value; OnPropertyChanged("ContentHeight"); } }

        public double ContentViewportWidth { get => contentViewportWidth; set { contentViewportWidth = value; OnPropertyChanged("ContentViewportWidth"); } }
        public double ContentViewportHeight { get => contentViewportHeight; set { contentViewportHeight = value; OnPropertyChanged("ContentViewportHeight"); } }
        public object ViewModel { get; private set; }

        #endregion Properties

        #region Event Handlers
        /// <summary>
        /// Creates a connection with one end attached and adds it to the network at once so it is
        /// drawn during the drag. The dragged connector fills the end that matches its type and the
        /// loose end follows the cursor. A drag begun on an output leaves DestConnector null, which
        /// ConnectionDragging and ConnectionDragCompleted test to know which end is loose.
        /// </summary>
        public ConnectionViewModel ConnectionDragStarted(ConnectorViewModel draggedOutConnector, Point curDragPoint)
        {
            this.ConnectionCreationInProgress = true;
            ConnectionViewModel connection = new ConnectionViewModel();

            // Any type other than Output is handled as an input here.
            if (draggedOutConnector.Type == ConnectorType.Output)
            {
                // Drag started on an output connector.
                connection.SourceConnector = draggedOutConnector;
                connection.DestConnectorHotspot = curDragPoint;
            }
            else
            {
                // Drag started on an input connector.
                connection.DestConnector = draggedOutConnector;
                connection.SourceConnectorHotspot = curDragPoint;
            }

            Network.Connections.Add(connection);
            return connection;
        }

        /// <summary>
        /// Computes hover feedback without changing the network. Hovering the connector the drag
        /// began on is rejected at once; otherwise the rule matches ConnectionDragCompleted.
        /// Example: dragging from an output of block A over an input of block B is OK, while
        /// dragging from an input over an output is rejected because the hovered connector is an
        /// Output.
        /// </summary>
        public void QueryConnnectionFeedback(ConnectorViewModel draggedOutConnector, ConnectorViewModel draggedOverConnector, out object feedbackIndicator, out bool connectionOk)
        {
            if (draggedOutConnector == draggedOverConnector)
            {
                feedbackIndicator = new ConnectionBadIndicator();
                connectionOk = false;
                return;
            }

            ConnectorViewModel outConnector = draggedOutConnector;
            ConnectorViewModel inConnector = draggedOverConnector;

            // The locals are plain aliases; no ordering by type is done, so the hovered connector
            // must be the input for this to pass.
            connectionOk =
                outConnector.ParentNode != inConnector.ParentNode &&
                outConnector.Type != inConnector.Type &&
                inConnector.Type != ConnectorType.Output;

            if (connectionOk)
            {
                feedbackIndicator = new ConnectionOkIndicator();
            }
            else
            {
                feedbackIndicator = new ConnectionBadIndicator();
            }

            return;
        }

        /// <summary>
        /// Updates the specified connection during the connection dragging operation.
        /// </summary>
        /// <param name="curDragPoint">The current drag point.</param>
        /// <param name="connection">The connection the drag operation.</param>
        public void ConnectionDragging(Point curDragPoint, ConnectionViewModel connection)
        {
            // A null DestConnector means the drag began on an output, so the loose destination end
            // tracks the cursor; otherwise the loose source end does.
            if (connection.DestConnector == null)
            {
                connection.DestConnectorHotspot = curDragPoint;
            }
            else
            {
                connection.SourceConnectorHotspot = curDragPoint;
            }
        }

        /// <summary>
        /// Completes the specified connection as it being created by the user.
        /// </summary>
        /// <param name="newConnection">The connection the drag operation.</param>
        /// <param name="connectorDraggedOut">The connector the drag started on.</param>
        /// <param name="connectorDraggedOver">The connector the drag ended on.</param>
        public void ConnectionDragCompleted(ConnectionViewModel newConnection, ConnectorViewModel connectorDraggedOut, ConnectorViewModel connectorDraggedOver)
        {
            // Notity that connection creation finished
            ConnectionCreationInProgress = false;

            // The flag is already cleared above, so every return below leaves no drag in progress.
            if (connectorDraggedOver == null)
            {
                // Connection was unsuccessful. Maybe the user dragged it out and dropped it in empty space.
                Network.Connections.Remove(newConnection);
                return;
            }

            // Only allow connections from output connector to input connector (ie each input
            // can only have one input connection, however, output connections are not limited)
            bool connectionOk =
                connectorDraggedOut.ParentNode != connectorDraggedOver.ParentNode &&
                connectorDraggedOut.Type != connectorDraggedOver.Type &&
                connectorDraggedOver.Type != ConnectorType.Output;

            if (!connectionOk)
            {
                // Connections between connectors that have the same type,
                // or
                // Connections between connectors on the same node,
                // are not allowed.
                // Delete the connection.
                Network.Connections.Remove(newConnection);
                return;
            }

            // Remove an identical existing connection between the two connectors.
            ConnectionViewModel existingConnection = FindConnection(connectorDraggedOut, connectorDraggedOver);
            if (existingConnection != null)
            {
                Network.Connections.Remove(existingConnection);
            }

            // A connector can hold only one connection made this way:
            // remove the connection already attached to it.
            if (connectorDraggedOver.AttachedConnections.Count > 0)
            {
                // Only the first attached connection is removed; the hovered connector passed the
                // check above, so it is not an Output.
                ConnectionViewModel conn = connectorDraggedOver.AttachedConnections[0];
                Network.Connections.Remove(conn);
            }

            // Finalize the connection by attaching it to the connector
            // that the user dragged the cursor over.
            if (newConnection.DestConnector == null)
            {
                newConnection.DestConnector = connectorDraggedOver;
            }
            else
            {
                newConnection.SourceConnector = connectorDraggedOver;
            }

            // IDs are cast to ushort, and a pin index stays 0 when the connector is not found in
            // its node's list. Example: a link from the third output of block 5 to the first input
            // of block 9 yields (5, 2, 9, 0).
            ushort sourceBlockID = (ushort) newConnection.SourceConnector.ParentNode.ID;
            ushort sourceBlockPinID = 0;
            ushort destBlockID = (ushort) newConnection.DestConnector.ParentNode.ID;
            ushort destBlockPinID = 0;

            // The pin index is the connector's position in the parent's OutputConnectors list,
            // matched with Equals.
            for (int i = 0; i < newConnection.SourceConnector.ParentNode.OutputConnectors.Count; i++)
            {
                if (newConnection.SourceConnector.Equals(newConnection.SourceConnector.ParentNode.OutputConnectors[i]))
                {
                    sourceBlockPinID = (ushort) i;
                    break;
                }
            }

            // The same search over InputConnectors gives the destination pin index.
            for (int i = 0; i < newConnection.DestConnector.ParentNode.InputConnectors.Count; i++)
            {
                if (newConnection.DestConnector.Equals(newConnection.DestConnector.ParentNode.InputConnectors[i]))
                {
                    destBlockPinID = (ushort) i;
                    break;
                }
            }

            // Sent only after both ends are attached; the used config storage is refreshed before
            // the scheme is marked changed.
            LogicSchemeRTDebugCreateConnection dataRT = new LogicSchemeRTDebugCreateConnection(sourceBlockID, sourceBlockPinID, destBlockID, destBlockPinID);
            MainForm.MainF.MainF_LogicScheme_RealTimeDebugSendCMD(dataRT.dataToSend);

            MainForm.MainF.MainF_LogicScheme_UpdateUsedConfigStorage();
            MainForm.MainF.MainF_LogicScheme_Changed();
        }

        /// <summary>
        /// Called once when a block drag ends, so one position command is sent per drag rather than
        /// per move. The cast to ushort drops the fractional part of X and Y, and the used config
        /// storage is not refreshed since only the position changes.
        /// </summary>
        public void NodeDragCompleted(NodeViewModel node)
        {
            //Send net new node position to ctrller
            LogicSchemeRTDebugChangeBlockXY dataRT = new LogicSchemeRTDebugChangeBlockXY((ushort)node.ID, (ushort)node.X, (ushort)node.Y);
            MainForm.MainF.MainF_LogicScheme_RealTimeDebugSendCMD(dataRT.dataToSend);
            MainForm.MainF.MainF_LogicScheme_Changed();
        }

        public void NodeDoubleClicked(NodeViewModel node)
        {
            //Opens up the script editor
            if(node.GetType().ToString() == "DownloadTool.Blocks.Script.Block_ScriptLua_8_4")
            {
                // The form is disposed by the using block; the script is written back only on OK,
                // so Cancel leaves it as it was.
                using (ScriptEditorF popup = new ScriptEditorF())
                {
                    popup.Value = ((Block_ScriptLua_8_4)node).Script;
                    if(popup.ShowDialog()==System.Windows.Forms.DialogResult.OK)
                    {
                        ((Block_ScriptLua_8_4)node).Script = popup.Value;
                    }
                }
            }
        }

        #endregion Event Handlers

        #region Debug connection
        /// <summary>
        /// Takes the two connectors in either order: the one of type Output is treated as the
        /// source, and only its attached connections are searched for one whose destination is the
        /// other. Returns the first match, or null when none is found.
        /// </summary>
        public ConnectionViewModel FindConnection(ConnectorViewModel connector1, ConnectorViewModel connector2)
        {
            ConnectorViewModel outConnector = connector1.Type == ConnectorType.Output ? connector1 : connector2;
            ConnectorViewModel inConnector = connector1.Type == ConnectorType.Output ? connector2 : connector1;

            foreach (ConnectionViewModel connection in outConnector.AttachedConnections)
            {
                if (connection.DestConnector == inConnector)
                {
                    return connection;
                }
            }

            return null;
        }
        #endregion

        #region Delete nodes
        public void DeleteSelectedNodes()
        {
            // Copied to an array first because DeleteNode removes from Network.Nodes during the
            // loop, and the walk must not run over the changing collection.
            var nodes = this.Network.Nodes.ToArray();
            foreach (var node in nodes)
            {
                if (node.IsSelected)
                {
                    DeleteNode(node);
                }
            }
        }

        /// <summary>
        /// Sends the delete command and marks the change before removing anything locally. The
        /// node's attached connections are removed from the network without separate
        /// delete-connection commands.
        /// </summary>
        public void DeleteNode(NodeViewModel node)
        {
            LogicSchemeRTDebugDeleteBlock dataRT = new LogicSchemeRTDebugDeleteBlock((ushort)node.ID);
            MainForm.MainF.MainF_LogicScheme_RealTimeDebugSendCMD(dataRT.dataToSend);

            MainForm.MainF.MainF_LogicScheme_UpdateUsedConfigStorage();
            MainForm.MainF.MainF_LogicScheme_Changed();

            Network.Connections.RemoveRange(node.AttachedConnections);
            Network.Nodes.Remove(node);
        } 
        #endregion

        /// <summary>
        /// Resolves the type by its name with Type.GetType and builds it through its parameterless
        /// constructor; an unresolved name gives null and CreateInstance then throws, and the cast
        /// throws when the object is not a T.
        /// </summary>
        public T GetInstance<T>(string type)
        {
            return (T) Activator.CreateInstance(Type.GetType(type));
        }

        /// <summary>
        /// Builds a block of the given type, places it at nodeLocation, wires its handlers and puts
        /// it at index id in Network.Nodes, appending when id is at or past the end. Example: with
        /// 3 nodes, id 5 appends at index 3 while id 1 inserts at index 1 and shifts the later
        /// nodes. The host is told of the new block only when MainForm.MainF is not null.
        /// </summary>
        public NodeViewModel CreateNode(Type type, Point nodeLocation, int id, string name, bool centerNode)
        {
            NodeViewModel node = (NodeViewModel)Activator.CreateInstance(type);
            node.X = nodeLocation.X;
            node.Y = nodeLocation.Y;

            // When centering, the create command waits for the first SizeChanged, because the
            // node's size is needed to move nodeLocation to its center; the handler unsubscribes
            // itself so it runs once. Example: a 100 by 60 block requested at (400, 300) ends at
            // (350, 270), and that position is sent. Without centering no create command is sent
            // here.
            if (centerNode)
            {
                EventHandler<EventArgs> sizeChangedEventHandler = null;
                sizeChangedEventHandler = (object sender, EventArgs e) =>
                {
                    node.X -= node.Size.Width / 2;
                    node.Y -= node.Size.Height / 2;
                    node.SizeChanged -= sizeChangedEventHandler;

                    // The block type name is the runtime type name with the namespace prefix
                    // dropped and dots turned into underscores, e.g.
                    // DownloadTool.Blocks.Script.Block_ScriptLua_8_4 becomes
                    // Script_Block_ScriptLua_8_4, which is then parsed as an eBlockType name.
                    string blockName = node.GetType().ToString().Replace("DownloadTool.Blocks.", "").Replace(".", "_");

                    NodeViewModel.eBlockType blockType;
                    // The result is not checked; when parsing fails, TryParse leaves blockType at
                    // the enum's default value.
                    Enum.TryParse<NodeViewModel.eBlockType>(blockName, out blockType);

                    // The lambda reads node.ID when it runs, so it sends the ID assigned below
                    // rather than any value the node had at this point.
                    LogicSchemeRTDebugCreateBlock dataRT = new LogicSchemeRTDebugCreateBlock((ushort)node.ID, (ushort)blockType, (ushort)node.X, (ushort)node.Y);
                    MainForm.MainF.MainF_LogicScheme_RealTimeDebugSendCMD(dataRT.dataToSend);

                    MainForm.MainF.MainF_LogicScheme_UpdateUsedConfigStorage();
                    MainForm.MainF.MainF_LogicScheme_Changed();
                };
                node.SizeChanged += sizeChangedEventHandler;
            }

            // Every node reports selection changes to the shared handler below.
            node.IsSelectedChanged += isselectedChangedEventHandler;
            node.ID = id;
            node.SetBlockTitleChangeEventHandler(blockTitleChangeEventHandler);
            node.SetBlockParametersChangeEventHandler(blockParameterChangeEventHandler);
            node.SetBlockParametersParent();

            // Only the empty string is skipped, so an empty name leaves Name as is while null is
            // assigned.
            if (name != "") node.Name = name;

            if (id >= Network.Nodes.Count) Network.Nodes.Add(node);
            else Network.Nodes.Insert(id, node);

            if (MainForm.MainF != null) MainForm.MainF.MainF_LogicScheme_NewBlockCreated(node);
            return node;
        }

        /// <summary>
        /// Selecting a block reports that block at once. Deselecting reports that nothing is
        /// selected only when a scan of all nodes finds no selected one, so deselecting one of
        /// several selected blocks raises nothing.
        /// </summary>
        private void isselectedChangedEventHandler(object sender, EventArgs e)
        {

            if (((NodeViewModel)sender).IsSelected) MainForm.MainF.MainF_LogicScheme_BlockSelected((NodeViewModel)sender);
            else
            {
                bool isAnySelected = false;
                foreach(NodeViewModel nd in Network.Nodes)
                {
                    if(nd.IsSelected)
                    {
                        isAnySelected = true;
                        break;
                    }
                }
                if(isAnySelected == false) MainForm.MainF.MainF_LogicScheme_NoBlockSelected();
            }
            
        }

        #region Delete connections
        /// <summary>
        /// Derives the same block ID and pin index tuple as ConnectionDragCompleted, so both
        /// connectors must still be attached with their parent nodes set; the delete command is
        /// sent before the connection is removed locally.
        /// </summary>
        public void DeleteConnection(ConnectionViewModel connection)
        {
            ushort sourceBlockId = (ushort)connection.SourceConnector.ParentNode.ID;
            ushort sourceBlockLinkId = 0;
            ushort destBlockId = (ushort)connection.DestConnector.ParentNode.ID;
            ushort destBlockLinkId = 0;

            for(int i = 0; i < connection.SourceConnector.ParentNode.OutputConnectors.Count; i++)
            {
                if(connection.SourceConnector.Equals(connection.SourceConnector.ParentNode.OutputConnectors[i]))
                {
                    sourceBlockLinkId = (ushort)i;
                    break;
                }
            }

            for (int i = 0; i < connection.DestConnector.ParentNode.InputConnectors.Count; i++)
            {
                if (connection.DestConnector.Equals(connection.DestConnector.ParentNode.InputConnectors[i]))
                {
                    destBlockLinkId = (ushort)i;
                    break;
                }
            }

            LogicSchemeRTDebugDeleteConnection dataRT = new LogicSchemeRTDebugDeleteConnection(sourceBlockId, sourceBlockLinkId, destBlockId, destBlockLinkId);
            MainForm.MainF.MainF_LogicScheme_RealTimeDebugSendCMD(dataRT.dataToSend);

            Network.Connections.Remove(connection);
            MainForm.MainF.MainF_LogicScheme_UpdateUsedConfigStorage();
            MainForm.MainF.MainF_LogicScheme_Changed();
        }
        #endregion

        #region COPY/PASTE LogicScheme
        /// <summary>
        /// Each command method below raises its event only when a handler is attached; the
        /// constructor attaches the host's handler.
        /// </summary>
        public event EventHandler<EventArgs> CopyNetworkEventHandler;
        /// <summary>
        /// Raised with EventArgs.Empty; the host handler does the copy.
        /// </summary>
        public void CopyNetwork()
        {
            if (CopyNetworkEventHandler != null)
            {
                CopyNetworkEventHandler(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> PasteNetworkEventHandler;
        /// <summary>
        /// Raised with EventArgs.Empty; the host handler does the paste.
        /// </summary>
        public void PasteNetwork()
        {
            if (PasteNetworkEventHandler != null)
            {
                PasteNetworkEventHandler(this, EventArgs.Empty);
            }
        }
        #endregion

        #region SAVE/LOAD LogicScheme
        public event EventHandler<EventArgs> SaveSchemeToFileEventHandler;
        /// <summary>
        /// Delegates saving to the host handler attached at construction.
        /// </summary>
        public void SaveSchemeToFile()
        {
            if (SaveSchemeToFileEventHandler != null)
            {
                SaveSchemeToFileEventHandler(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> LoadSchemeFromFileEventHandler;
        /// <summary>
        /// Delegates loading to the host handler attached at construction.
        /// </summary>
        public void LoadSchemeFromFile()
        {
            if (LoadSchemeFromFileEventHandler != null)
            {
                LoadSchemeFromFileEventHandler(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> RenameSchemeEventHandler;
        /// <summary>
        /// Delegates renaming to the host handler attached at construction.
        /// </summary>
        public void RenameScheme()
        {
            if (RenameSchemeEventHandler != null)
            {
                RenameSchemeEventHandler(this, EventArgs.Empty);
            }
        }
        #endregion

        #region SAVE/LOAD network to node/connector files
        /// <summary>
        /// Writes the network to the chosen file through Network.Save; cancelling the dialog writes
        /// nothing.
        /// </summary>
        public void SaveNetwork()
        {
            string fname = "";
            Microsoft.Win32.SaveFileDialog SaveFileDialog1 = new Microsoft.Win32.SaveFileDialog();
            if (SaveFileDialog1.ShowDialog() == true)
            {
                fname = SaveFileDialog1.FileName;
                Network.Save(fname);
            }
        }

        /// <summary>
        /// Reads node records from the chosen file and connection records from a second file named
        /// the same with "c" appended.
        /// </summary>
        public void LoadNetwork()
        {
            string fname = "";
            Microsoft.Win32.OpenFileDialog OpenFileDialog1 = new Microsoft.Win32.OpenFileDialog();
            if (OpenFileDialog1.ShowDialog() == true)
            {
                fname = OpenFileDialog1.FileName;
            }
            else return;
            foreach (PNode n in Network.LoadNodes(fname))
            {
            }

            // Example: nodes from scheme.net are paired with connections from scheme.netc.
            string fcname = fname + "c";
            foreach (PConnector pc in Network.LoadConnections(fcname))
            {
                NodeViewModel sourceNode = FindNode(pc.source);
                NodeViewModel destNode = FindNode(pc.dest);
                CreateConnection(sourceNode, destNode);
            }
        }

        /// <summary>
        /// Returns the first node whose Name matches; when none matches, a new NodeViewModel that
        /// is not in the network is returned rather than null.
        /// </summary>
        private NodeViewModel FindNode(string name)
        {
            NodeViewModel founded = new NodeViewModel();
            foreach (NodeViewModel n in Network.Nodes)
            {
                if (n.Name == name)
                {
                    founded = n;
                    break;
                }
            }
            return founded;
        }

        private void CreateConnection(NodeViewModel node1, NodeViewModel node2)
        {
            ConnectionViewModel connection = new ConnectionViewModel();
            Network.Connections.Add(connection);
        }

        /// <summary>
        /// Clears nodes and then connections locally without sending any command, unlike DeleteNode
        /// and DeleteConnection.
        /// </summary>
        public void Clear()
        {
            Network.Nodes.Clear();
            Network.Connections.Clear();
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Assigns through the Network property, so the change notification is raised for the new
        /// empty network.
        /// </summary>
        private void CreateNetwork()
        {
            Network = new NetworkViewModel();
        }

        #endregion Private Methods
    }
}

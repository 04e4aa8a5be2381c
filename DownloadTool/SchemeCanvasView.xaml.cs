/*
 * Code-behind of the scheme view: puts each connector's hotspot at its place on the canvas,
 * writes each block's rendered size into NodeViewModel.Size, and turns the mouse and keyboard
 * into the view model's calls (block drop, link drag, block selection and drag, delete, zoom, pan).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NetworkModel;

namespace DownloadTool
{
    public partial class SchemeCanvasView : UserControl
    {
        /// <summary>
        /// The connector elements now loaded. Connector_Loaded and Connector_Unloaded keep the list
        /// current; UpdateHotspots and ConnectorAt read it.
        /// </summary>
        private readonly List<FrameworkElement> connectors = new List<FrameworkElement>();
        /// <summary>
        /// Non-null only from a connector's mouse down to its mouse up; Connector_MouseMove and
        /// Connector_MouseUp do nothing while it is null.
        /// </summary>
        private ConnectionViewModel draggedConnection;
        private ConnectorViewModel draggedOutConnector;
        /// <summary>
        /// The last mouse position in canvas coordinates during a block drag. Each move replaces
        /// it, so every delta is counted once.
        /// </summary>
        private Point nodeDragStart;
        /// <summary>
        /// Set by the first move that changes the position; Node_MouseUp reports the drag to the
        /// view model only when it is true.
        /// </summary>
        private bool nodeDragMoved;
        /// <summary>
        /// Panning only between a middle-button press and its release.
        /// </summary>
        private MouseHandlingMode mouseHandlingMode = MouseHandlingMode.None;
        private Point panStart;

        public SchemeCanvasView()
        {
            InitializeComponent();
            // LayoutUpdated comes after each layout pass, so hotspots follow blocks as they move,
            // resize or load.
            content.LayoutUpdated += (s, e) => UpdateHotspots();
        }

        /// <summary>
        /// Null until a MainWindowViewModel is the DataContext; the handlers check this before they
        /// use it.
        /// </summary>
        private MainWindowViewModel ViewModel { get { return DataContext as MainWindowViewModel; } }

        #region Connectors and links
        private void Connector_Loaded(object sender, RoutedEventArgs e) { connectors.Add((FrameworkElement)sender); }

        private void Connector_Unloaded(object sender, RoutedEventArgs e) { connectors.Remove((FrameworkElement)sender); }

        /// <summary>Each connector's hotspot is the centre of its element in canvas coordinates.</summary>
        private void UpdateHotspots()
        {
            foreach (FrameworkElement el in connectors)
            {
                var connector = el.DataContext as ConnectorViewModel;
                // TransformToAncestor needs content to be an ancestor, so elements outside it are
                // skipped.
                if (connector == null || !content.IsAncestorOf(el)) continue;
                // A 10x10 connector whose corner sits at canvas point (100,50) gets the hotspot
                // (105,55).
                connector.Hotspot = el.TransformToAncestor(content).Transform(new Point(el.ActualWidth / 2, el.ActualHeight / 2));
            }
        }

        private ConnectorViewModel ConnectorAt(Point p)
        {
            ConnectorViewModel found = null;
            // Hits come from the top visual down; the first hit that is itself a registered
            // connector element wins.
            VisualTreeHelper.HitTest(content, null, r =>
            {
                var el = r.VisualHit as FrameworkElement;
                if (el != null && connectors.Contains(el)) { found = el.DataContext as ConnectorViewModel; return HitTestResultBehavior.Stop; }
                return HitTestResultBehavior.Continue;
            }, new PointHitTestParameters(p));
            // Null when no connector lies under the point.
            return found;
        }

        private void Connector_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var el = (FrameworkElement)sender;
            // This is set before the check below. If there is no view model, draggedConnection
            // stays null, so the move and up handlers ignore the drag.
            draggedOutConnector = el.DataContext as ConnectorViewModel;
            if (ViewModel == null || draggedOutConnector == null) return;
            draggedConnection = ViewModel.ConnectionDragStarted(draggedOutConnector, e.GetPosition(content));
            // Capture sends the move and up events to this connector's element even when the
            // pointer leaves it.
            el.CaptureMouse();
            // Marked handled so that handlers further up the route do not act on this press as
            // well.
            e.Handled = true;
        }

        private void Connector_MouseMove(object sender, MouseEventArgs e)
        {
            if (draggedConnection == null) return;
            Point p = e.GetPosition(content);
            ViewModel.ConnectionDragging(p, draggedConnection);
            ConnectorViewModel over = ConnectorAt(p);
            // Over empty space or over the source connector itself, the feedback indicator is
            // cleared.
            if (over == null || over == draggedOutConnector)
            {
                feedback.Content = null;
                return;
            }
            object indicator;
            bool ok;
            // The view model chooses the indicator for this source and target pair.
            ViewModel.QueryConnnectionFeedback(draggedOutConnector, over, out indicator, out ok);
            feedback.Content = indicator;
            // The indicator sits 8 units right of and 16 above the pointer: a pointer at (200,100)
            // puts it at (208,84).
            Canvas.SetLeft(feedback, p.X + 8);
            Canvas.SetTop(feedback, p.Y - 16);
        }

        private void Connector_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (draggedConnection == null) return;
            ((FrameworkElement)sender).ReleaseMouseCapture();
            ConnectorViewModel over = ConnectorAt(e.GetPosition(content));
            // A drop on the source connector, or on no connector, passes a null target to
            // ConnectionDragCompleted.
            ViewModel.ConnectionDragCompleted(draggedConnection, draggedOutConnector, over == draggedOutConnector ? null : over);
            // Clearing both fields ends the drag, so later moves are ignored until the next press.
            draggedConnection = null;
            draggedOutConnector = null;
            feedback.Content = null;
            e.Handled = true;
        }

        private void DeleteConnection_Click(object sender, RoutedEventArgs e)
        {
            var connection = ((FrameworkElement)sender).DataContext as ConnectionViewModel;
            // Only links with both ends attached are deleted.
            if (connection != null && connection.SourceConnector != null && connection.DestConnector != null)
                ViewModel.DeleteConnection(connection);
        }
        #endregion

        #region Blocks
        private void Node_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var node = ((FrameworkElement)sender).DataContext as NodeViewModel;
            // The rendered size of the block, written back to the view model each time it changes.
            if (node != null) node.Size = e.NewSize;
        }

        private void Node_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var el = (FrameworkElement)sender;
            var node = el.DataContext as NodeViewModel;
            if (node == null || ViewModel == null) return;
            // Asks for keyboard focus for this view, where OnKeyDown handles Delete.
            Focus();
            // A double-click goes to NodeDoubleClicked and starts no drag.
            if (e.ClickCount == 2)
            {
                ViewModel.NodeDoubleClicked(node);
                e.Handled = true;
                return;
            }
            // Ctrl toggles this block. A plain click on an unselected block selects only that
            // block; a plain click on a block that is already selected keeps the whole selection,
            // so the group can be dragged together.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0) node.IsSelected = !node.IsSelected;
            else if (!node.IsSelected)
            {
                foreach (NodeViewModel n in ViewModel.Network.Nodes) n.IsSelected = false;
                node.IsSelected = true;
            }
            // Brings the block to the front: with ZIndex values 0, 3 and 5 it gets 6.
            node.ZIndex = ViewModel.Network.Nodes.Max(n => n.ZIndex) + 1;
            nodeDragStart = e.GetPosition(content);
            nodeDragMoved = false;
            el.CaptureMouse();
            e.Handled = true;
        }

        /// <summary>Moves every selected block with the mouse.</summary>
        private void Node_MouseMove(object sender, MouseEventArgs e)
        {
            var el = (FrameworkElement)sender;
            // Blocks move only while this element holds the capture taken in Node_MouseDown.
            if (!el.IsMouseCaptured || ViewModel == null) return;
            Point p = e.GetPosition(content);
            // With the start at (100,100) and the mouse at (105,98), every selected block moves by
            // (+5,-2), and the start becomes (105,98).
            Vector delta = p - nodeDragStart;
            if (delta.X == 0 && delta.Y == 0) return;
            foreach (NodeViewModel n in ViewModel.Network.Nodes.Where(n => n.IsSelected))
            {
                // Each coordinate is clamped at 0 on its own. A group pushed against an edge
                // therefore changes shape there.
                n.X = Math.Max(0, n.X + delta.X);
                n.Y = Math.Max(0, n.Y + delta.Y);
            }
            nodeDragStart = p;
            nodeDragMoved = true;
        }

        private void Node_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var el = (FrameworkElement)sender;
            if (!el.IsMouseCaptured) return;
            el.ReleaseMouseCapture();
            // A click without movement calls nothing. The list is a snapshot, so the loop does not
            // depend on changes that NodeDragCompleted makes to the nodes or the selection.
            if (nodeDragMoved)
                foreach (NodeViewModel n in ViewModel.Network.Nodes.Where(n => n.IsSelected).ToList())
                    ViewModel.NodeDragCompleted(n);
            e.Handled = true;
        }

        private void Background_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Focus();
            if (ViewModel == null) return;
            // A press on the empty canvas clears the selection.
            foreach (NodeViewModel n in ViewModel.Network.Nodes) n.IsSelected = false;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete && ViewModel != null)
            {
                ViewModel.DeleteSelectedNodes();
                e.Handled = true;
            }
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            // Copy is allowed only when the drag data carries a block type.
            e.Effects = DraggedBlockType(e) != null ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>The block type that the block tree puts into the drag data.</summary>
        private static Type DraggedBlockType(DragEventArgs e)
        {
            // Every format is tried; the first whose data is a Type derived from NodeViewModel is
            // used.
            foreach (string format in e.Data.GetFormats())
            {
                var type = e.Data.GetData(format) as Type;
                if (type != null && typeof(NodeViewModel).IsAssignableFrom(type)) return type;
            }
            return null;
        }

        /// <summary>A block dropped from the block tree is created, centred, with the first free ID.</summary>
        private void OnDrop(object sender, DragEventArgs e)
        {
            Type type = DraggedBlockType(e);
            if (type == null || ViewModel == null) return;
            // The smallest unused ID: with IDs 0, 1 and 3 taken, the new block gets 2.
            int id = 0;
            while (ViewModel.Network.Nodes.Any(n => n.ID == id)) id++;
            ViewModel.CreateNode(type, e.GetPosition(content), id, "", true);
            e.Handled = true;
        }
        #endregion

        #region Zoom, scroll and the context menu
        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (ViewModel == null) return;
            // Scroll values are in scaled pixels, and dividing by the scale gives content units:
            // an offset of 300 at scale 1.5 becomes 200.
            ViewModel.ContentOffsetX = e.HorizontalOffset / ViewModel.ContentScale;
            ViewModel.ContentOffsetY = e.VerticalOffset / ViewModel.ContentScale;
            ViewModel.ContentViewportWidth = e.ViewportWidth / ViewModel.ContentScale;
            ViewModel.ContentViewportHeight = e.ViewportHeight / ViewModel.ContentScale;
        }

        private void Zoom(double factor)
        {
            // The scale stays within 0.1 to 3.0: 2.9 × 1.1 = 3.19 becomes 3.0.
            if (ViewModel != null) ViewModel.ContentScale = Math.Max(0.1, Math.Min(3.0, ViewModel.ContentScale * factor));
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Without Ctrl the wheel is left unhandled, so it scrolls as usual.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0) return;
            // 1.1 and 1/1.1 cancel out, so one notch in and one notch out return to the same
            // scale.
            Zoom(e.Delta > 0 ? 1.1 : 1 / 1.1);
            e.Handled = true;
        }

        /// <summary>The middle button drags the view.</summary>
        private void OnPanStart(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Middle) return;
            mouseHandlingMode = MouseHandlingMode.Panning;
            // Positions are taken relative to the scroller, which does not move while the content
            // scrolls under it.
            panStart = e.GetPosition(scroller);
            scroller.CaptureMouse();
            e.Handled = true;
        }

        private void OnPanMove(object sender, MouseEventArgs e)
        {
            if (mouseHandlingMode != MouseHandlingMode.Panning) return;
            Point p = e.GetPosition(scroller);
            // Dragging 20 units to the right lowers the offset by 20, so the content follows the
            // pointer.
            scroller.ScrollToHorizontalOffset(scroller.HorizontalOffset - (p.X - panStart.X));
            scroller.ScrollToVerticalOffset(scroller.VerticalOffset - (p.Y - panStart.Y));
            panStart = p;
        }

        private void OnPanEnd(object sender, MouseButtonEventArgs e)
        {
            // Only the release of the middle button ends a pan.
            if (mouseHandlingMode != MouseHandlingMode.Panning || e.ChangedButton != MouseButton.Middle) return;
            mouseHandlingMode = MouseHandlingMode.None;
            scroller.ReleaseMouseCapture();
        }

        /// <summary>
        /// 1.25 and 0.8 are inverses, so Zoom In followed by Zoom Out returns to the start, unless
        /// the 0.1–3.0 clamp intervened.
        /// </summary>
        private void ZoomIn_Click(object sender, RoutedEventArgs e) { Zoom(1.25); }

        private void ZoomOut_Click(object sender, RoutedEventArgs e) { Zoom(0.8); }

        /// <summary>
        /// Each menu command does nothing when there is no view model.
        /// </summary>
        private void Copy_Click(object sender, RoutedEventArgs e) { ViewModel?.CopyNetwork(); }

        private void Paste_Click(object sender, RoutedEventArgs e) { ViewModel?.PasteNetwork(); }

        private void Save_Click(object sender, RoutedEventArgs e) { ViewModel?.SaveSchemeToFile(); }

        private void Load_Click(object sender, RoutedEventArgs e) { ViewModel?.LoadSchemeFromFile(); }

        private void Rename_Click(object sender, RoutedEventArgs e) { ViewModel?.RenameScheme(); }
        #endregion
    }
}

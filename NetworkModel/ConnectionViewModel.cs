/*
 * A link from an output connector to an input connector. Setting an end moves the link between
 * the connectors' AttachedConnections and makes that end follow the connector's hotspot; a loose
 * end (while dragging) keeps the hotspot it is given.
 */
using System;
using System.IO;
using System.Windows;
using Utils;

namespace NetworkModel
{
    /// <summary>
    /// Each end holds two ties to its connector: an entry in AttachedConnections and a
    /// HotspotUpdated subscription. Attach and Detach add or drop both together.
    /// </summary>
    public sealed class ConnectionViewModel : AbstractModelBase
    {
        private ConnectorViewModel sourceConnector;
        private ConnectorViewModel destConnector;
        private Point sourceConnectorHotspot;
        private Point destConnectorHotspot;

        public ConnectorViewModel SourceConnector
        {
            get { return sourceConnector; }
            set
            {
                // Assigning the same connector again returns at once, so it makes no duplicate
                // entry, no second subscription and no change notice.
                if (sourceConnector == value) return;
                // The old end is released before the field changes, so its list stops holding this
                // link and its hotspot moves stop moving it.
                Detach(sourceConnector, SourceHotspotUpdated);
                sourceConnector = value;
                Attach(sourceConnector, SourceHotspotUpdated);
                // Copies the new connector's current Hotspot now, because HotspotUpdated fires
                // only on later moves. Assigning null keeps the last hotspot.
                if (sourceConnector != null) SourceConnectorHotspot = sourceConnector.Hotspot;
                OnPropertyChanged("SourceConnector");
            }
        }

        public ConnectorViewModel DestConnector
        {
            get { return destConnector; }
            set
            {
                if (destConnector == value) return;
                Detach(destConnector, DestHotspotUpdated);
                destConnector = value;
                Attach(destConnector, DestHotspotUpdated);
                if (destConnector != null) DestConnectorHotspot = destConnector.Hotspot;
                OnPropertyChanged("DestConnector");
            }
        }

        public Point SourceConnectorHotspot
        {
            get { return sourceConnectorHotspot; }
            // Raises a change notice on every set, even when the point is the same.
            set { sourceConnectorHotspot = value; OnPropertyChanged("SourceConnectorHotspot"); }
        }

        public Point DestConnectorHotspot
        {
            get { return destConnectorHotspot; }
            set { destConnectorHotspot = value; OnPropertyChanged("DestConnectorHotspot"); }
        }

        private void Attach(ConnectorViewModel connector, EventHandler<EventArgs> follow)
        {
            if (connector == null) return;
            connector.AttachedConnections.Add(this);
            connector.HotspotUpdated += follow;
        }

        private void Detach(ConnectorViewModel connector, EventHandler<EventArgs> follow)
        {
            if (connector == null) return;
            connector.AttachedConnections.Remove(this);
            connector.HotspotUpdated -= follow;
        }

        /// <summary>
        /// Subscribed only while sourceConnector is the sender, so the field is set whenever this
        /// runs.
        /// </summary>
        private void SourceHotspotUpdated(object sender, EventArgs e) { SourceConnectorHotspot = sourceConnector.Hotspot; }

        private void DestHotspotUpdated(object sender, EventArgs e) { DestConnectorHotspot = destConnector.Hotspot; }

        private static ushort IndexOf(ImpObservableCollection<ConnectorViewModel> connectors, ConnectorViewModel connector)
        {
            // If IndexOf answers -1 for a connector that is not in the list, the cast turns it
            // into 65535.
            return (ushort)connectors.IndexOf(connector);
        }

        /// <summary>{source block ID, its output index, destination block ID, its input index}.</summary>
        public ushort[] SerializeConnection()
        {
            // Example: a link from the second output of block 3 to the first input of block 7
            // gives {3, 1, 7, 0}. A null end throws here, and WriteToStream turns that into false.
            return new ushort[]
            {
                (ushort)sourceConnector.ParentNode.ID, IndexOf(sourceConnector.ParentNode.OutputConnectors, sourceConnector),
                (ushort)destConnector.ParentNode.ID, IndexOf(destConnector.ParentNode.InputConnectors, destConnector)
            };
        }

        /// <summary>The four numbers of SerializeConnection as Key=Value lines.</summary>
        public bool WriteToStream(StreamWriter f)
        {
            try
            {
                ushort[] c = SerializeConnection();
                f.WriteLine("SrcNodeID=" + c[0]);
                f.WriteLine("SrcConnectorID=" + c[1]);
                f.WriteLine("DstNodeID=" + c[2]);
                f.WriteLine("DstConnectorID=" + c[3]);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

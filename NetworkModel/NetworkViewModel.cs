/*
 * The blocks and links of one scheme. A link removed from Connections lets go of both its
 * connectors. Save writes the plain PNode / PConnector records (nodes to the file, links to the
 * file name with "c" appended) that LoadNodes and LoadConnections read back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Utils;

namespace NetworkModel
{
    public sealed class NetworkViewModel
    {
        private ImpObservableCollection<NodeViewModel> nodes;
        private ImpObservableCollection<ConnectionViewModel> connections;

        public ImpObservableCollection<NodeViewModel> Nodes
        {
            // Created on first read, so Nodes is never null.
            get { return nodes ?? (nodes = new ImpObservableCollection<NodeViewModel>()); }
        }

        public ImpObservableCollection<ConnectionViewModel> Connections
        {
            get
            {
                if (connections == null)
                {
                    connections = new ImpObservableCollection<ConnectionViewModel>();
                    // The handler is hooked once, when the collection is first made. Each removed
                    // link is released from both connectors' lists and hotspot events.
                    connections.ItemsRemoved += (s, e) =>
                    {
                        foreach (ConnectionViewModel c in e.Items)
                        {
                            c.SourceConnector = null;
                            c.DestConnector = null;
                        }
                    };
                }
                return connections;
            }
        }

        public void Save(string fileName)
        {
            // Details holds the full runtime type name of the node.
            var plainNodes = Nodes.Select(n => new PNode { Name = n.Name, Details = n.GetType().FullName, X = n.X, Y = n.Y }).ToList();
            // Links missing either end are skipped. Only the parent block names are kept, not
            // which connector of each block is used.
            var plainLinks = Connections.Where(c => c.SourceConnector != null && c.DestConnector != null)
                .Select(c => new PConnector { source = c.SourceConnector.ParentNode.Name, dest = c.DestConnector.ParentNode.Name }).ToList();
            // File.Create replaces any existing file of that name.
            using (var f = File.Create(fileName)) new XmlSerializer(typeof(List<PNode>)).Serialize(f, plainNodes);
            using (var f = File.Create(fileName + "c")) new XmlSerializer(typeof(List<PConnector>)).Serialize(f, plainLinks);
        }

        public IEnumerable<PNode> LoadNodes(string fileName)
        {
            // The XML must have a list of PNode at its root, as Save writes it; the whole list is
            // returned.
            using (var f = File.OpenRead(fileName)) return (List<PNode>)new XmlSerializer(typeof(List<PNode>)).Deserialize(f);
        }

        public IEnumerable<PConnector> LoadConnections(string fileName)
        {
            using (var f = File.OpenRead(fileName)) return (List<PConnector>)new XmlSerializer(typeof(List<PConnector>)).Deserialize(f);
        }
    }
}

/*
 * One input or output pin of a block. Its node and direction are set by the node's connector
 * collections; the links attached to it follow its Hotspot, the point where the view draws it.
 */
using System;
using System.Windows;
using Utils;

namespace NetworkModel
{
    public sealed class ConnectorViewModel : AbstractModelBase
    {
        private readonly ImpObservableCollection<ConnectionViewModel> attachedConnections = new ImpObservableCollection<ConnectionViewModel>();
        private Point hotspot;
        private string debugValue = "";

        public ConnectorViewModel(string name)
        {
            Name = name;
            Type = ConnectorType.Undefined;
        }

        public string Name { get; private set; }

        public ConnectorType Type { get; internal set; }

        public NodeViewModel ParentNode { get; internal set; }

        /// <summary>The links that end here; an input takes one at most.</summary>
        public ImpObservableCollection<ConnectionViewModel> AttachedConnections { get { return attachedConnections; } }

        public bool IsConnectionAttached { get { return attachedConnections.Count > 0; } }

        /// <summary>The value shown beside the pin while real-time debug runs.</summary>
        public string DebugValue
        {
            get { return debugValue; }
            set { if (debugValue != value) { debugValue = value; OnPropertyChanged("DebugValue"); } }
        }

        public Point Hotspot
        {
            get { return hotspot; }
            set
            {
                if (hotspot == value) return;
                hotspot = value;
                OnPropertyChanged("Hotspot");
                HotspotUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> HotspotUpdated;
    }
}

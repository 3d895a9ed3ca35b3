// Stand-in for the diagram library's document event sink (Nevron.Diagram): node, bounds, property, connection and mouse events.
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram
{
    /// <summary>A plug connected to or disconnected from a port; UniqueId1 is the plug, UniqueId2 the port.</summary>
    public class NConnectionEventArgs : EventArgs
    {
        public NConnectionEventArgs(NDocument document, Guid uniqueId1, Guid uniqueId2)
        {
            Document = document;
            UniqueId1 = uniqueId1;
            UniqueId2 = uniqueId2;
        }

        public NDocument Document { get; }

        public Guid UniqueId1 { get; }

        public Guid UniqueId2 { get; }
    }

    /// <summary>A connection about to be made; may be cancelled.</summary>
    public class NConnectionCancelEventArgs : NConnectionEventArgs
    {
        public NConnectionCancelEventArgs(NDocument document, Guid uniqueId1, Guid uniqueId2) : base(document, uniqueId1, uniqueId2) { }

        public bool Cancel { get; set; }
    }

    /// <summary>A node about to get new bounds; may be cancelled.</summary>
    public class NNodeBoundsCancelEventArgs : NNodeCancelEventArgs
    {
        public NNodeBoundsCancelEventArgs(INNode node, NRectangleF newBounds) : base(node)
        {
            NewBounds = newBounds;
        }

        public NRectangleF NewBounds { get; }
    }

    /// <summary>An event about a node shown in a view.</summary>
    public class NNodeViewEventArgs : NNodeEventArgs
    {
        public NNodeViewEventArgs(INNode node, INView view) : base(node)
        {
            View = view;
        }

        public INView View { get; }
    }

    /// <summary>A mouse event over a node shown in a view.</summary>
    public class NNodeMouseEventArgs : NNodeViewEventArgs
    {
        public NNodeMouseEventArgs(INNode node, INView view, MouseEventArgs mouse) : base(node, view)
        {
            Mouse = mouse;
        }

        public MouseEventArgs Mouse { get; }
    }

    public delegate void ConnectionEventHandler(NConnectionEventArgs args);

    public delegate void ConnectionCancelEventHandler(NConnectionCancelEventArgs args);

    public delegate void NodeBoundsCancelEventHandler(NNodeBoundsCancelEventArgs args);

    public delegate void NodeViewEventHandler(NNodeViewEventArgs args);

    public delegate void NodeMouseEventHandler(NNodeMouseEventArgs args);

    /// <summary>Raises the document's events; while paused it raises none. Changes made while the document is being initialized do not mark it modified.</summary>
    public class NDocumentEventSinkService : INService
    {
        private readonly NDocument _document;
        private ServiceStatus _status = ServiceStatus.Started;

        public NDocumentEventSinkService(NDocument document)
        {
            _document = document;
        }

        public event ChildNodeEventHandler NodeInserted;
        public event ChildNodeCancelEventHandler NodeInserting;
        public event ChildNodeEventHandler NodeRemoved;
        public event ChildNodeCancelEventHandler NodeRemoving;
        public event NodeEventHandler NodeBoundsChanged;
        public event NodeBoundsCancelEventHandler NodeBoundsChanging;
        public event NodePropertyEventHandler NodePropertyChanged;
        public event NodePropertyCancelEventHandler NodePropertyChanging;
        public event ConnectionEventHandler Connected;
        public event ConnectionCancelEventHandler Connecting;
        public event ConnectionEventHandler Disconnected;
        public event NodeMouseEventHandler NodeMouseMove;
        public event NodeMouseEventHandler NodeMouseDown;
        public event NodeMouseEventHandler NodeMouseUp;
        public event NodeViewEventHandler NodeMouseEnter;
        public event NodeViewEventHandler NodeMouseLeave;

        public string Name { get; set; } = "EventSinkService";

        public ServiceStatus Status => _status;

        private bool Active => _status != ServiceStatus.Paused && _status != ServiceStatus.Stopped;

        public void Start() => _status = ServiceStatus.Started;

        public void Stop() => _status = ServiceStatus.Stopped;

        public void Pause() => _status = ServiceStatus.Paused;

        public void Resume() => _status = ServiceStatus.Started;

        public void Restart() => Start();

        public object ProvideReference(Type referenceType) => referenceType.IsInstanceOfType(_document) ? _document : null;

        /// <summary>Takes every handler that a node's own events hold off it.</summary>
        public void RemoveAllNodeEventListeners(INNode node) => (node as NDiagramElement)?.ClearEventListeners();

        /// <summary>Raises NodeRemoving for a child; false when a handler cancelled it.</summary>
        public bool FireNodeRemoving(INNode parent, INNode child) => OnChildRemoving(parent, child, (parent as INNodeContainer)?.Children(null).IndexOf(child) ?? -1);

        internal bool OnChildInserting(INNode parent, INNode child, int index)
        {
            if (!Active || NodeInserting == null) return true;
            var args = new NChildNodeCancelEventArgs(parent, child, index);
            NodeInserting(args);
            return !args.Cancel;
        }

        internal void OnChildInserted(INNode parent, INNode child, int index)
        {
            if (!_document.IsInitializing) _document.IsModified = true;
            if (Active) NodeInserted?.Invoke(new NChildNodeEventArgs(parent, child, index));
            _document.SmartRefreshAllViews();
        }

        internal bool OnChildRemoving(INNode parent, INNode child, int index)
        {
            if (!Active || NodeRemoving == null) return true;
            var args = new NChildNodeCancelEventArgs(parent, child, index);
            NodeRemoving(args);
            return !args.Cancel;
        }

        internal void OnChildRemoved(INNode parent, INNode child, int index)
        {
            if (!_document.IsInitializing) _document.IsModified = true;
            if (Active) NodeRemoved?.Invoke(new NChildNodeEventArgs(parent, child, index));
            _document.SmartRefreshAllViews();
        }

        internal bool OnBoundsChanging(INNode node, NRectangleF bounds)
        {
            if (!Active || NodeBoundsChanging == null) return true;
            var args = new NNodeBoundsCancelEventArgs(node, bounds);
            NodeBoundsChanging(args);
            return !args.Cancel;
        }

        internal void OnBoundsChanged(INNode node)
        {
            if (!_document.IsInitializing) _document.IsModified = true;
            if (Active) NodeBoundsChanged?.Invoke(new NNodeEventArgs(node));
            _document.SmartRefreshAllViews();
        }

        internal bool OnPropertyChanging(NDiagramElement node, string property, object oldValue, object newValue)
        {
            var args = new NNodePropertyCancelEventArgs(node, property, oldValue, newValue);
            node.RaisePropertyChanging(args);
            if (Active) NodePropertyChanging?.Invoke(args);
            return !args.Cancel;
        }

        internal void OnPropertyChanged(NDiagramElement node, string property, object oldValue, object newValue)
        {
            var args = new NNodePropertyEventArgs(node, property, oldValue, newValue);
            node.RaisePropertyChanged(args);
            if (!_document.IsInitializing) _document.IsModified = true;
            if (Active) NodePropertyChanged?.Invoke(args);
            _document.SmartRefreshAllViews();
        }

        internal bool OnConnecting(NConnectionPoint plug, NPort port)
        {
            if (!Active || Connecting == null) return true;
            var args = new NConnectionCancelEventArgs(_document, plug.UniqueId, port.UniqueId);
            Connecting(args);
            return !args.Cancel;
        }

        internal void OnConnected(NConnectionPoint plug, NPort port)
        {
            if (!_document.IsInitializing) _document.IsModified = true;
            if (Active) Connected?.Invoke(new NConnectionEventArgs(_document, plug.UniqueId, port.UniqueId));
        }

        internal void OnDisconnected(NPlug plug, NPort port)
        {
            if (!_document.IsInitializing) _document.IsModified = true;
            if (Active) Disconnected?.Invoke(new NConnectionEventArgs(_document, plug.UniqueId, port.UniqueId));
        }

        internal void OnMouseMove(INNode node, INView view, MouseEventArgs e)
        {
            if (Active) NodeMouseMove?.Invoke(new NNodeMouseEventArgs(node, view, e));
        }

        internal void OnMouseDown(INNode node, INView view, MouseEventArgs e)
        {
            if (Active) NodeMouseDown?.Invoke(new NNodeMouseEventArgs(node, view, e));
        }

        internal void OnMouseUp(INNode node, INView view, MouseEventArgs e)
        {
            if (Active) NodeMouseUp?.Invoke(new NNodeMouseEventArgs(node, view, e));
        }

        internal void OnMouseEnter(INNode node, INView view)
        {
            if (Active) NodeMouseEnter?.Invoke(new NNodeViewEventArgs(node, view));
        }

        internal void OnMouseLeave(INNode node, INView view)
        {
            if (Active) NodeMouseLeave?.Invoke(new NNodeViewEventArgs(node, view));
        }
    }
}

// Stand-in for the diagram library's node event arguments and handlers (Nevron.Dom).
namespace Nevron.Dom
{
    /// <summary>An event about one node.</summary>
    public class NNodeEventArgs : EventArgs
    {
        public NNodeEventArgs(INNode node)
        {
            Node = node;
        }

        public INNode Node { get; }
    }

    /// <summary>An event about one node that may be cancelled.</summary>
    public class NNodeCancelEventArgs : NNodeEventArgs
    {
        public NNodeCancelEventArgs(INNode node) : base(node) { }

        public bool Cancel { get; set; }
    }

    /// <summary>A child added to or removed from a node.</summary>
    public class NChildNodeEventArgs : NNodeEventArgs
    {
        public NChildNodeEventArgs(INNode node, INNode child, int index) : base(node)
        {
            Child = child;
            Index = index;
        }

        public INNode Child { get; }

        public int Index { get; }
    }

    /// <summary>A child about to be added or removed; may be cancelled.</summary>
    public class NChildNodeCancelEventArgs : NChildNodeEventArgs
    {
        public NChildNodeCancelEventArgs(INNode node, INNode child, int index) : base(node, child, index) { }

        public bool Cancel { get; set; }
    }

    /// <summary>A property of a node that has changed.</summary>
    public class NNodePropertyEventArgs : NNodeEventArgs
    {
        public NNodePropertyEventArgs(INNode node, string propertyName, object oldValue, object newValue) : base(node)
        {
            PropertyName = propertyName;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string PropertyName { get; }

        public object OldValue { get; }

        public object NewValue { get; }
    }

    /// <summary>A property of a node about to change; may be cancelled.</summary>
    public class NNodePropertyCancelEventArgs : NNodePropertyEventArgs
    {
        public NNodePropertyCancelEventArgs(INNode node, string propertyName, object oldValue, object newValue) : base(node, propertyName, oldValue, newValue) { }

        public bool Cancel { get; set; }
    }

    public delegate void NodeEventHandler(NNodeEventArgs args);

    public delegate void NodeCancelEventHandler(NNodeCancelEventArgs args);

    public delegate void ChildNodeEventHandler(NChildNodeEventArgs args);

    public delegate void ChildNodeCancelEventHandler(NChildNodeCancelEventArgs args);

    public delegate void NodePropertyEventHandler(NNodePropertyEventArgs args);

    public delegate void NodePropertyCancelEventHandler(NNodePropertyCancelEventArgs args);
}

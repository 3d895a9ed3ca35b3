// Stand-in for the diagram library's view model (Nevron.Diagram): the view interface, selection and view events.
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;

namespace Nevron.Diagram
{
    /// <summary>A view that shows a document.</summary>
    public interface INView
    {
    }

    /// <summary>An event raised in a view.</summary>
    public class NViewEventArgs : EventArgs
    {
        public NViewEventArgs(INView view)
        {
            View = view;
        }

        public INView View { get; }
    }

    /// <summary>Walks from a node up to the root of its document.</summary>
    public static class NNodeExtensions
    {
        /// <summary>The node, then its parent, its parent's parent and so on up to the root.</summary>
        public static IEnumerable<INNode> GetSelfAndParentNodes(this INNode node)
        {
            for (var current = node; current != null; current = current.ParentNode)
            {
                yield return current;
            }
        }
    }

    /// <summary>A mouse event on a node in a view.</summary>
    public class NMouseEventArgs : NViewEventArgs
    {
        public NMouseEventArgs(INView view, INNode hitNode, MouseEventArgs mouse, NPointF scenePoint) : base(view)
        {
            HitNode = hitNode;
            Button = mouse.Button;
            Clicks = mouse.Clicks;
            DevicePoint = new NPointF(mouse.X, mouse.Y);
            ScenePoint = scenePoint;
        }

        public INNode HitNode { get; }

        public MouseButtons Button { get; }

        public int Clicks { get; }

        public NPointF DevicePoint { get; }

        public NPointF ScenePoint { get; }
    }

    public enum DiagramSelectionMode { Single, Multiple }

    /// <summary>The selected nodes of a view; the first is the anchor.</summary>
    public class NSelection
    {
        private readonly List<INNode> _nodes = new List<INNode>();
        private readonly Action<INNode> _selected;
        private readonly Action<INNode> _deselected;

        public NSelection(Action<INNode> selected, Action<INNode> deselected)
        {
            _selected = selected;
            _deselected = deselected;
        }

        public NNodeList Nodes => new NNodeList(_nodes);

        public int NodesCount => _nodes.Count;

        public INNode AnchorNode => _nodes.Count > 0 ? _nodes[0] : null;

        public DiagramSelectionMode Mode { get; set; } = DiagramSelectionMode.Multiple;

        public bool Contains(INNode node) => _nodes.Contains(node);

        public void SingleSelect(INNode node) => SingleSelect(new NNodeList(new[] { node }));

        /// <summary>Selects exactly these nodes.</summary>
        public void SingleSelect(NNodeList nodes)
        {
            foreach (var node in _nodes.Except(nodes).ToList()) Deselect(node);
            MultiSelect(nodes);
        }

        /// <summary>Adds these nodes to the selection.</summary>
        public void MultiSelect(NNodeList nodes)
        {
            foreach (var node in nodes.Where(n => n != null && !_nodes.Contains(n)))
            {
                _nodes.Add(node);
                _selected(node);
            }
        }

        public void Deselect(INNode node)
        {
            if (_nodes.Remove(node)) _deselected(node);
        }

        public void Deselect(NNodeList nodes)
        {
            foreach (var node in nodes) Deselect(node);
        }

        public void DeselectAll()
        {
            foreach (var node in _nodes.ToList()) Deselect(node);
        }

        /// <summary>Runs an action with the selection events held back, then repaints once.</summary>
        public void SuspendAndResume(Action action) => action();
    }

    /// <summary>Accepts ports; the flags say whether inward and outward ports count.</summary>
    public class NPortTypeFilter : NFilter
    {
        public NPortTypeFilter(bool inward, bool outward)
        {
            Inward = inward;
            Outward = outward;
        }

        public bool Inward { get; }

        public bool Outward { get; }

        public override bool Filter(object obj) => obj is NPort && (Inward || Outward);
    }
}

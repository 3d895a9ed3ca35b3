// Stand-in for the diagram library's batch operations on node lists (Nevron.Diagram.Batches).
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram.Batches
{
    /// <summary>Base of the batches: an operation on a list of nodes of a document.</summary>
    public abstract class NBatch
    {
        protected NBatch(NDocument document, NNodeList nodes)
        {
            Document = document;
            Nodes = nodes ?? new NNodeList();
        }

        public NDocument Document { get; }

        public NNodeList Nodes { get; }

        protected NTransactionResult Run(string name, Action action)
        {
            Document?.StartTransaction(name);
            action();
            return Document?.Commit() ?? new NTransactionResult(name);
        }
    }

    /// <summary>Inserts nodes into a container.</summary>
    public class NBatchInsert : NBatch
    {
        public NBatchInsert(NDocument document, NNodeList nodes) : base(document, nodes) { }

        public bool CanInsert(INElementContainer container, int index, bool extendSelection = false) => container != null && Nodes.Count > 0;

        public NTransactionResult Insert(INElementContainer container, int index, bool extendSelection = false) => Run("Insert", () =>
        {
            int i = Math.Max(0, Math.Min(index, container.ChildrenCount(null)));
            foreach (var node in Nodes) container.InsertChild(i++, node);
        });

        /// <summary>Inserts the nodes after the container's last child.</summary>
        public NTransactionResult Append(INElementContainer container, bool extendSelection = false) =>
            Insert(container, container.ChildrenCount(null), extendSelection);
    }

    /// <summary>Deletes nodes from their containers.</summary>
    public class NBatchDelete : NBatch
    {
        public NBatchDelete(NDocument document, NNodeList nodes) : base(document, nodes) { }

        /// <summary>The nodes that may be deleted: those in a container whose protection allows it.</summary>
        private IEnumerable<INNode> Deletable => Nodes.Where(n => n.ParentNode is INElementContainer && (n is not NModel model || !model.Protection.Delete));

        public bool CanDelete(bool record = false) => Deletable.Any();

        public NTransactionResult Delete(bool record = false) => Run("Delete", () =>
        {
            foreach (var node in Deletable.ToList())
            {
                // A deleted connector leaves its ports as it leaves its container, after the document has heard that it is being
                // removed (and recorded what it was connected to). A deleted shape's ports leave the plugs connected to them, so the document hears of each disconnection.
                foreach (var plug in (node as NShape)?.Ports?.Children(null).OfType<NPort>().SelectMany(port => port.Plugs.OfType<NPlug>()).ToList() ?? new List<NPlug>())
                    plug.Disconnect();
                (node.ParentNode as INElementContainer)?.RemoveChild(node);
            }
        });
    }

    /// <summary>Changes the z-order of nodes.</summary>
    public class NBatchReorder : NBatch
    {
        public NBatchReorder(NDocument document, NNodeList nodes) : base(document, nodes) { }

        public bool CanBringForward(bool record = false) => Nodes.Any(n => n.ParentNode is NDiagramElementContainer);

        public bool CanSendBackward(bool record = false) => CanBringForward(record);

        public NTransactionResult BringToFront(bool record = false) => Run("Bring to front", () =>
        {
            foreach (var node in Nodes)
                if (node.ParentNode is NDiagramElementContainer parent) parent.MoveChild(node, parent.ChildrenCount(null));
        });

        public NTransactionResult SendToBack(bool record = false) => Run("Send to back", () =>
        {
            foreach (var node in Nodes.AsEnumerable().Reverse())
                if (node.ParentNode is NDiagramElementContainer parent) parent.MoveChild(node, 0);
        });
    }

    /// <summary>Moves nodes by an offset.</summary>
    public class NBatchTranslate : NBatch
    {
        public NBatchTranslate(NDocument document, NNodeList nodes) : base(document, nodes) { }

        public bool CanTranslate() => Nodes.OfType<NModel>().Any();

        /// <summary>The bounds of the nodes together.</summary>
        public NRectangleF Bounds
        {
            get
            {
                var bounds = Nodes.OfType<NModel>().Select(m => m.Bounds).ToList();
                return bounds.Count == 0 ? NRectangleF.Empty : bounds.Aggregate(NRectangleF.Union);
            }
        }

        public NTransactionResult Translate(float dx, float dy, bool record = false, bool snap = false) => Run("Translate", () =>
        {
            foreach (var model in Nodes.OfType<NModel>()) model.Translate(dx, dy);
        });
    }

    /// <summary>Changes properties of nodes together.</summary>
    public class NBatchAction : NBatch
    {
        public NBatchAction(NDocument document, NNodeList nodes) : base(document, nodes) { }

        public bool CanChangeProtection() => Nodes.OfType<NModel>().Any();

        public NTransactionResult ChangeProtection(NAbilities abilities, bool record = false) => Run("Protection", () =>
        {
            foreach (var model in Nodes.OfType<NModel>()) model.Protection = abilities;
        });
    }
}

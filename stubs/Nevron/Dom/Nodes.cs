// Stand-in for the diagram library's node tree interfaces and node lists (Nevron.Dom, Nevron.Collections).
using Nevron.Filters;

namespace Nevron.Collections
{
    /// <summary>The library's list of nodes, base of the node lists.</summary>
    [Serializable]
    public class NList : List<Nevron.Dom.INNode>
    {
        public NList() { }

        public NList(IEnumerable<Nevron.Dom.INNode> nodes) : base(nodes) { }
    }
}

namespace Nevron.Dom
{
    /// <summary>A node of the tree: it knows its parent.</summary>
    public interface INNode
    {
        INNode ParentNode { get; }

        string Name { get; set; }

        /// <summary>The drawing the node belongs to, if any.</summary>
        Nevron.Diagram.NDrawingDocument Drawing { get; }
    }

    /// <summary>A node that can be told apart by a unique id.</summary>
    public interface INUniquelyIdentifiable
    {
        Guid UniqueId { get; }
    }

    /// <summary>A node whose unique id may be replaced.</summary>
    public interface INIdentifiable : INUniquelyIdentifiable
    {
        int Id { get; set; }

        void SetUniqueId(Guid id);
    }

    /// <summary>A node that holds child nodes.</summary>
    public interface INNodeContainer : INNode
    {
        int ChildrenCount(INFilter filter);

        INNode GetChildAt(int index);

        NNodeList Children(INFilter filter);

        NNodeList Descendants(INFilter filter, int depth);

        INNode GetChildByName(string name);

        INNode GetChildFromUniqueId(Guid uniqueId);

        int IndexOfChild(INNode node);
    }

    /// <summary>A node with children, seen as a composite.</summary>
    public interface INNodeComposite : INNodeContainer
    {
    }

    /// <summary>An element of a document.</summary>
    public interface INElement : INNode, INUniquelyIdentifiable
    {
    }

    /// <summary>An element that holds elements.</summary>
    public interface INElementContainer : INNodeContainer, INElement
    {
        void AddChild(INNode node);

        void RemoveChild(INNode node);

        void InsertChild(int index, INNode node);

        void RemoveAllChildren();
    }

    /// <summary>An element that has a style.</summary>
    public interface INStyleable
    {
        Nevron.Diagram.NStyle Style { get; set; }
    }

    /// <summary>A list of nodes, filtered as the caller asks.</summary>
    [Serializable]
    public class NNodeList : Nevron.Collections.NList
    {
        public NNodeList() { }

        public NNodeList(IEnumerable<INNode> nodes) : base(nodes ?? Enumerable.Empty<INNode>()) { }

        /// <summary>A list of the nodes among the objects.</summary>
        public NNodeList(System.Collections.IEnumerable objects) : base(objects?.OfType<INNode>() ?? Enumerable.Empty<INNode>()) { }

        /// <summary>Sorts with a comparer of objects.</summary>
        public void Sort(System.Collections.IComparer comparer) => Sort((a, b) => comparer.Compare(a, b));

        /// <summary>The nodes that the filter accepts.</summary>
        public NNodeList Filter(INFilter filter) => filter == null ? new NNodeList(this) : new NNodeList(this.Where(filter.Filter));

        public void AddRange(NNodeList nodes) => base.AddRange(nodes);

        public INNode[] ToArray(INFilter filter) => Filter(filter).ToArray();
    }
}

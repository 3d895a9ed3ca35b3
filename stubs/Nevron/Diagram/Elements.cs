// Stand-in for the diagram library's element tree (Nevron.Diagram): nodes, elements, containers, styles and abilities.
using System.Collections;
using System.Reflection;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;

namespace Nevron.Diagram
{
    /// <summary>An element of a diagram document.</summary>
    public interface INDiagramElement : INElement
    {
        new Guid UniqueId { get; set; }
    }

    /// <summary>Base of every node of a diagram: it knows its parent, name and tag.</summary>
    [Serializable]
    public abstract class NDiagramNode : INNode
    {
        private INNode _parentNode;

        public INNode ParentNode => _parentNode;

        public virtual string Name { get; set; }

        public object Tag { get; set; }

        /// <summary>The document this node belongs to, found by walking up the tree.</summary>
        public NDocument Document
        {
            get
            {
                INNode node = this;
                while (node != null && node is not NDocument) node = node.ParentNode;
                return (NDocument)node;
            }
        }

        /// <summary>The drawing document this node belongs to.</summary>
        public NDrawingDocument Drawing => Document as NDrawingDocument;

        /// <summary>The event sink service of the node's document; null while the node is in no document.</summary>
        public NDocumentEventSinkService EventSinkService => Document?.EventSinkService;

        /// <summary>The top node of the tree this node is in.</summary>
        public INNode RootNode
        {
            get
            {
                INNode node = this;
                while (node.ParentNode != null) node = node.ParentNode;
                return node;
            }
        }

        /// <summary>Puts the node last among its siblings, so it is painted on top.</summary>
        public void BringToFront() => (ParentNode as NDiagramElementContainer)?.MoveChild(this, int.MaxValue);

        /// <summary>Puts the node first among its siblings, so it is painted below them.</summary>
        public void SendToBack() => (ParentNode as NDiagramElementContainer)?.MoveChild(this, 0);

        internal void SetParent(INNode parent) => _parentNode = parent;

        internal virtual void OnChanged()
        {
        }
    }

    /// <summary>A uniquely identified, cloneable element.</summary>
    [Serializable]
    public abstract class NDiagramElement : NDiagramNode, INDiagramElement, INIdentifiable, ICloneable
    {
        // The unique id: the field name is fixed because the project writes it by reflection.
        private Guid l1l11lIIlI = Guid.NewGuid();

        public virtual Guid UniqueId
        {
            get => l1l11lIIlI;
            set => l1l11lIIlI = value;
        }

        public void SetUniqueId(Guid id) => l1l11lIIlI = id;

        /// <summary>A number that orders elements, given by the document.</summary>
        public int Id { get; set; }

        /// <summary>Points references to other elements (by unique id) at the new ids the map gives.</summary>
        public void ReplaceForeignUniqueIds(Hashtable mapUIds, bool recursive)
        {
            foreach (var element in recursive ? SelfAndDescendants() : new[] { this }) element.ReplaceReferences(mapUIds);
        }

        /// <summary>Lets the element find the nodes it refers to again.</summary>
        public virtual void UpdateReferences(object provider)
        {
        }

        internal virtual void ReplaceReferences(Hashtable mapUIds)
        {
        }

        internal static Guid Map(Hashtable mapUIds, Guid id) => mapUIds != null && mapUIds.ContainsKey(id) ? (Guid)mapUIds[id] : id;

        [field: NonSerialized]
        public event NodePropertyEventHandler PropertyChanged;

        [field: NonSerialized]
        public event NodePropertyCancelEventHandler PropertyChanging;

        internal void RaisePropertyChanged(NNodePropertyEventArgs args) => PropertyChanged?.Invoke(args);

        internal void RaisePropertyChanging(NNodePropertyCancelEventArgs args) => PropertyChanging?.Invoke(args);

        internal void ClearEventListeners()
        {
            PropertyChanged = null;
            PropertyChanging = null;
        }

        /// <summary>A deep copy with the same unique ids: the children are copied, and so is each cloneable value that a derived class keeps,
        /// serialized or not, so that the copy shares none with the original; a list or array that it does not serialize is the copy's own,
        /// made anew and empty, as after reading back.</summary>
        public virtual object Clone()
        {
            var clone = (NDiagramElement)MemberwiseClone();
            clone.ClearEventListeners();
            clone.SetParent(null);
            clone.CloneChildren(this, null);
            for (var type = GetType(); type.Assembly != typeof(NDiagramElement).Assembly; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.GetValue(this) is ICloneable value and not string and not Array and not Delegate and not INNode)
                        field.SetValue(clone, value.Clone());
                    else if (field.IsNotSerialized && field.GetValue(this) is IList list)
                        field.SetValue(clone, list is Array array ? Array.CreateInstance(array.GetType().GetElementType(), array.Length) : Activator.CreateInstance(list.GetType()));
            return clone;
        }

        /// <summary>A deep copy whose ids are new; the map gets old id → new id.</summary>
        public virtual INElement CloneWithNewUniqueId(Hashtable mapUIds)
        {
            var clone = (NDiagramElement)Clone();
            var map = mapUIds ?? new Hashtable();
            foreach (var element in clone.SelfAndDescendants())
            {
                var newId = Guid.NewGuid();
                map[element.UniqueId] = newId;
                element.l1l11lIIlI = newId;
            }
            clone.ReplaceForeignUniqueIds(map, true);
            return clone;
        }

        /// <summary>Recreates what serialization leaves out; containers pass it on to their children.</summary>
        public virtual void CreateNonSerializedObjects()
        {
        }

        internal virtual void CloneChildren(NDiagramElement source, Hashtable map)
        {
        }

        internal virtual IEnumerable<NDiagramElement> SelfAndDescendants()
        {
            yield return this;
        }

        public override string ToString() => string.IsNullOrEmpty(Name) ? GetType().Name : Name;
    }

    /// <summary>An element with a style.</summary>
    [Serializable]
    public abstract class NStyleableElement : NDiagramElement, INStyleable
    {
        public NStyle Style { get; set; } = new NStyle();

        /// <summary>The name of the document's style sheet whose style fills what this style leaves out.</summary>
        public string StyleSheetName { get; set; }

        public override object Clone()
        {
            var clone = (NStyleableElement)base.Clone();
            clone.Style = (NStyle)Style?.Clone();
            return clone;
        }

        /// <summary>The style in force: own values first, then the parents'.</summary>
        public NStyle ComposeStyle()
        {
            var result = new NStyle();
            for (INNode node = this; node != null; node = node.ParentNode)
            {
                if (node is not NStyleableElement e) continue;
                Fill(result, e.Style);
                if (!string.IsNullOrEmpty(e.StyleSheetName))
                    Fill(result, ((e.Document as NDrawingDocument)?.StyleSheets.GetChildByName(e.StyleSheetName) as NStyleSheet)?.Style);
            }
            return result;
        }

        private static void Fill(NStyle result, NStyle style)
        {
            if (style == null) return;
            result.FillStyle ??= style.FillStyle;
            result.StrokeStyle ??= style.StrokeStyle;
            result.TextStyle ??= style.TextStyle;
            result.InteractivityStyle ??= style.InteractivityStyle;
        }
    }

    /// <summary>An element that holds an ordered list of child elements.</summary>
    [Serializable]
    public class NDiagramElementContainer : NStyleableElement, INElementContainer, INNodeComposite, IEnumerable
    {
        private List<INNode> _children = new List<INNode>();

        /// <summary>The children, in order.</summary>
        public NDiagramElement[] Nodes => _children.OfType<NDiagramElement>().ToArray();

        public int ChildrenCount(INFilter filter = null) => filter == null ? _children.Count : _children.Count(filter.Filter);

        public INNode GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public NNodeList Children(INFilter filter = null) => new NNodeList(filter == null ? _children : _children.Where(filter.Filter));

        /// <summary>The children and their descendants down to <paramref name="depth"/> levels (-1: all).</summary>
        public NNodeList Descendants(INFilter filter, int depth)
        {
            var result = new NNodeList();
            foreach (var child in _children)
            {
                if (filter == null || filter.Filter(child)) result.Add(child);
                if (depth != 1 && child is INNodeContainer container) result.AddRange(container.Descendants(filter, depth < 0 ? -1 : depth - 1));
            }
            return result;
        }

        public INNode GetChildByName(string name) => _children.FirstOrDefault(c => c.Name == name);

        public INNode GetChildFromUniqueId(Guid uniqueId) => _children.FirstOrDefault(c => c is INUniquelyIdentifiable u && u.UniqueId == uniqueId);

        public int IndexOfChild(INNode node) => _children.IndexOf(node);

        /// <summary>Appends a child; it does not go through <see cref="InsertChild"/>, which a container may refuse.</summary>
        public virtual void AddChild(INNode node) => Insert(_children.Count, node);

        public virtual void InsertChild(int index, INNode node) => Insert(index, node);

        private void Insert(int index, INNode node)
        {
            if (node == null) throw new ArgumentNullException(nameof(node));
            var document = Document;
            if (document != null && !document.EventSinkService.OnChildInserting(this, node, index)) return;
            (node.ParentNode as NDiagramElementContainer)?.DetachChild(node);
            _children.Insert(Math.Min(Math.Max(index, 0), _children.Count), node);
            (node as NDiagramNode)?.SetParent(this);
            OnChildInserted(node);
            document?.EventSinkService.OnChildInserted(this, node, _children.IndexOf(node));
        }

        public virtual void RemoveChild(INNode node) => Remove(node);

        private void Remove(INNode node)
        {
            int index = _children.IndexOf(node);
            if (index < 0) return;
            var document = Document;
            if (document != null && !document.EventSinkService.OnChildRemoving(this, node, index)) return;
            // A node that leaves the document leaves the selection of its views.
            foreach (var view in document?.Views.OfType<WinForm.NDrawingView>() ?? Enumerable.Empty<WinForm.NDrawingView>()) view.Selection.Deselect(node);
            // A connector that leaves its container leaves the ports its plugs were connected to.
            foreach (var plug in (node as NShape)?.Plugs?.Children(null).OfType<NPlug>().ToList() ?? new List<NPlug>()) plug.Disconnect();
            // A shape that leaves its container leaves the ports its own ports are glued to.
            foreach (var port in (node as NShape)?.Ports?.Children(null).OfType<NPort>().ToList() ?? new List<NPort>()) port.InwardPort?.Detach(port);
            DetachChild(node);
            document?.EventSinkService.OnChildRemoved(this, node, index);
        }

        public void RemoveChildAt(int index)
        {
            var child = GetChildAt(index);
            if (child != null) RemoveChild(child);
        }

        /// <summary>Takes every child off; it does not go through <see cref="RemoveChild"/>, which a container may make do more.</summary>
        public void RemoveAllChildren()
        {
            foreach (var child in _children.ToArray()) Remove(child);
        }

        public bool Contains(INNode node) => _children.Contains(node);

        /// <summary>Moves a child to another position.</summary>
        public void MoveChild(INNode node, int index)
        {
            if (!_children.Remove(node)) return;
            _children.Insert(Math.Min(Math.Max(index, 0), _children.Count), node);
        }

        protected virtual void OnChildInserted(INNode node)
        {
        }

        internal void DetachChild(INNode node)
        {
            if (_children.Remove(node)) (node as NDiagramNode)?.SetParent(null);
        }

        public override void CreateNonSerializedObjects()
        {
            base.CreateNonSerializedObjects();
            foreach (var child in _children.OfType<NDiagramElement>()) child.CreateNonSerializedObjects();
        }

        internal override void CloneChildren(NDiagramElement source, Hashtable map)
        {
            _children = new List<INNode>();
            foreach (var child in ((NDiagramElementContainer)source)._children)
            {
                var copy = child is ICloneable c ? (INNode)c.Clone() : child;
                _children.Add(copy);
                (copy as NDiagramNode)?.SetParent(this);
            }
        }

        internal override IEnumerable<NDiagramElement> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in _children.OfType<NDiagramElement>())
                foreach (var d in child.SelfAndDescendants()) yield return d;
        }

        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
    }

    /// <summary>A container of diagram elements.</summary>
    [Serializable]
    public class NDiagramElementCollection : NDiagramElementContainer
    {
    }

    /// <summary>The styles of an element; what is null comes from the parents.</summary>
    [Serializable]
    public class NStyle : ICloneable
    {
        private NStrokeStyle _strokeStyle;

        public NStyle()
        {
        }

        public NStyle(NStyle source)
        {
            if (source == null) return;
            FillStyle = (NFillStyle)source.FillStyle?.Clone();
            _strokeStyle = (NStrokeStyle)source.StrokeStyle?.Clone();
            TextStyle = (NTextStyle)source.TextStyle?.Clone();
            InteractivityStyle = (NInteractivityStyle)source.InteractivityStyle?.Clone();
            ShadowStyle = (NShadowStyle)source.ShadowStyle?.Clone();
            StartArrowheadStyle = (NArrowheadStyle)source.StartArrowheadStyle?.Clone();
            EndArrowheadStyle = (NArrowheadStyle)source.EndArrowheadStyle?.Clone();
            BridgeStyle = source.BridgeStyle;
        }

        public NFillStyle FillStyle { get; set; }

        public virtual NStrokeStyle StrokeStyle
        {
            get => _strokeStyle;
            set => _strokeStyle = value;
        }

        public NTextStyle TextStyle { get; set; }

        public NInteractivityStyle InteractivityStyle { get; set; }

        public NShadowStyle ShadowStyle { get; set; }

        public NArrowheadStyle StartArrowheadStyle { get; set; }

        public NArrowheadStyle EndArrowheadStyle { get; set; }

        public NBridgeStyle BridgeStyle { get; set; }

        public virtual object Clone() => new NStyle(this);

        /// <summary>Sets the element's stroke style, making it a style of its own first.</summary>
        public static void SetStrokeStyle(NStyleableElement element, NStrokeStyle strokeStyle)
        {
            element.Style ??= new NStyle();
            element.Style.StrokeStyle = strokeStyle;
            element.Document?.SmartRefreshAllViews();
        }

        /// <summary>Sets the element's fill style, making it a style of its own first.</summary>
        public static void SetFillStyle(NStyleableElement element, NFillStyle fillStyle)
        {
            element.Style ??= new NStyle();
            element.Style.FillStyle = fillStyle;
            element.Document?.SmartRefreshAllViews();
        }
    }

    /// <summary>How connectors jump over each other where they cross.</summary>
    [Serializable]
    public class NBridgeStyle
    {
        public NBridgeStyle() { }

        public NBridgeStyle(BridgeShape shape, NSizeL size)
        {
            Shape = shape;
            Size = size;
        }

        public BridgeShape Shape { get; set; }

        public NSizeL Size { get; set; }
    }

    public enum BridgeShape { None, Arc, Gap, Square, Triangle }

    [Flags]
    public enum AbilitiesMask
    {
        None = 0,
        CanNone = 0,
        MoveX = 1,
        MoveY = 2,
        ResizeX = 4,
        InplaceEdit = 8,
        ResizeY = 16,
        CanResize = ResizeX | ResizeY,
        Rotate = 32,
        Delete = 64,
        Copy = 128,
        Print = 256,
        TrackersEdit = 512,
        CanSelectByPoint = 1024,
        CanSelectByRect = 2048,
        Select = CanSelectByPoint | CanSelectByRect,
        LabelsMoveable = 4096,
        BBox = 8192,
        NonMoveable = 16384,
        ResizeAndDeleteAbilities = CanResize | Delete
    }

    /// <summary>What an element may have done to it; a set bit is a protection.</summary>
    [Serializable]
    public struct NAbilities
    {
        public NAbilities(AbilitiesMask mask)
        {
            Mask = mask;
        }

        public AbilitiesMask Mask { get; set; }

        public bool Copy => (Mask & AbilitiesMask.Copy) != 0;

        public bool Delete => (Mask & AbilitiesMask.Delete) != 0;

        public bool TrackersEdit => (Mask & AbilitiesMask.TrackersEdit) != 0;

        public bool MoveX => (Mask & (AbilitiesMask.MoveX | AbilitiesMask.NonMoveable)) != 0;

        public bool MoveY => (Mask & (AbilitiesMask.MoveY | AbilitiesMask.NonMoveable)) != 0;

        public bool InplaceEdit => (Mask & AbilitiesMask.InplaceEdit) != 0;
    }

    [Flags]
    public enum InteractionStyleMask { None = 0, Bounds = 1, Rotation = 2, Pin = 4, All = Bounds | Rotation | Pin }

    /// <summary>Which handles an element shows when selected.</summary>
    [Serializable]
    public class NInteractionStyle
    {
        public NInteractionStyle(InteractionStyleMask mask)
        {
            Mask = mask;
        }

        public InteractionStyleMask Mask { get; set; }
    }

    /// <summary>The library's resource strings.</summary>
    public static class NDR
    {
        public const string TransactionPaste = "Paste";
        public const string TransactionDelete = "Delete";
        public const string TransactionMove = "Move";
    }
}

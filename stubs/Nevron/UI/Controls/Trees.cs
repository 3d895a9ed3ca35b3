// Stand-in for the UI suite's light items and tree views (Nevron.UI.WinForm.Controls): the item tree is mirrored into a Windows Forms tree view.
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;

namespace Nevron.UI.WinForm.Controls
{
    /// <summary>The events of a light item, as the notification codes of NLightUIItemNotifyData.</summary>
    public enum ItemEvent
    {
        None,
        Click,
        DoubleClick,
        MouseMove
    }

    /// <summary>Notification codes shared by the light controls.</summary>
    public static class NLightUINotifyCode
    {
        public const int SelectionChanged = 100;
    }

    /// <summary>Notification codes of the light items, as the item views raise them.</summary>
    public static class NLightUINotifyData
    {
        public const int ItemNotifySelectionChange = NLightUINotifyCode.SelectionChanged;
        public const int ItemNotifySelectionChanging = 103;
        public const int ItemNotifyRButtonDown = NTreeViewExUINotifyCode.RightClick;
    }

    /// <summary>Notification codes of the tree views.</summary>
    public static class NTreeViewExUINotifyCode
    {
        public const int ChangeSelection = NLightUINotifyCode.SelectionChanged;
        public const int QueryTooltipInfo = 101;
        public const int RightClick = 102;
    }

    /// <summary>Whether the items of a tree can be dragged.</summary>
    public enum ItemDragDropMode
    {
        None,
        AllowContentDrag
    }

    /// <summary>How many items of a tree can be selected.</summary>
    public enum ItemSelectionMode
    {
        Single,
        ExtendedMultiSimple
    }

    /// <summary>How the texts of items are processed before they show.</summary>
    public enum ItemTextProcessMode
    {
        None
    }

    /// <summary>How the notes of a tree list's nodes show.</summary>
    public enum TreeListNodeNotesStyle
    {
        None,
        Popup
    }

    /// <summary>The base of the light objects: a tag.</summary>
    public class NLightUIObject
    {
        public object Tag { get; set; }
    }

    /// <summary>A light item with a text, an image and a tooltip.</summary>
    public class NLightUIItem : NLightUIObject
    {
        public virtual string Text { get; set; } = string.Empty;
        public Image Image { get; set; }
        public Nevron.GraphicsCore.NSize ImageSize { get; set; } = new Nevron.GraphicsCore.NSize(16, 16);
        public NTooltipInfo TooltipInfo { get; set; }
    }

    /// <summary>Compares light items, for sorting.</summary>
    public class NLightUIItemComparer : IComparer
    {
        public virtual int Compare(object o1, object o2)
        {
            return string.Compare((o1 as NLightUIItem)?.Text, (o2 as NLightUIItem)?.Text, StringComparison.CurrentCulture);
        }
    }

    /// <summary>A notification from a light control about one of its items.</summary>
    public class NLightUIItemNotifyData
    {
        public NLightUIItemNotifyData(NLightUIItem sender, int notifyCode)
        {
            Sender = sender;
            NotifyCode = notifyCode;
        }

        public NLightUIItem Sender { get; }
        public int NotifyCode { get; }
        public bool Cancel { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void NLightUIItemNotifyEventHandler(object sender, NLightUIItemNotifyData data);

    /// <summary>A node of a tree: a light item with child nodes, shown by a Windows Forms tree node.</summary>
    public class NTreeNode : NLightUIItem, IDisposable
    {
        private NContextMenu _contextMenu;

        public NTreeNode()
        {
            View = new TreeNode { Tag = this };
            Nodes = new NTreeNodeCollection(this);
        }

        public NTreeNode(string text)
            : this()
        {
            Text = text;
        }

        public override string Text
        {
            get => View.Text;
            set => View.Text = value;
        }

        public NTreeNodeCollection Nodes { get; }

        /// <summary>The node whose children hold this one.</summary>
        public NTreeNode Parent { get; internal set; }

        /// <summary>The topmost node above this one (the node itself at the top).</summary>
        public NTreeNode RootParent => Parent?.RootParent ?? this;

        /// <summary>The menu shown on a right click on the node.</summary>
        public NContextMenu ContextMenu
        {
            get => _contextMenu;
            set
            {
                _contextMenu = value;
                View.ContextMenuStrip = value?.Strip;
            }
        }

        /// <summary>The Windows Forms node that shows this one.</summary>
        internal TreeNode View { get; }

        /// <summary>The collection that holds the node.</summary>
        internal NTreeNodeCollection Owner { get; set; }

        /// <summary>Whether the node is the selected node of its tree.</summary>
        public bool Selected
        {
            get => View.IsSelected;
            set
            {
                if (value && View.TreeView != null)
                    View.TreeView.SelectedNode = View;
            }
        }

        public void Expand() => View.Expand();

        public void ExpandAll() => View.ExpandAll();


        /// <summary>Takes the node out of its tree.</summary>
        public void Dispose() => Owner?.Remove(this);
    }

    /// <summary>The child nodes of a node or of a tree view; every change shows in the tree at once.</summary>
    public class NTreeNodeCollection : Collection<NTreeNode>
    {
        private readonly NTreeNode _ownerNode;
        private readonly NTreeViewEx _ownerView;

        public NTreeNodeCollection()
        {
        }

        internal NTreeNodeCollection(NTreeNode owner)
        {
            _ownerNode = owner;
        }

        internal NTreeNodeCollection(NTreeViewEx owner)
        {
            _ownerView = owner;
        }

        private TreeNodeCollection ViewNodes => _ownerNode?.View.Nodes ?? _ownerView?.ViewNodes;

        /// <summary>Raised after nodes were removed from the collection.</summary>
        public event EventHandler AfterRemove;

        /// <summary>Raised after nodes were added to or removed from the collection.</summary>
        public event EventHandler Changed;

        public void AddRange(NTreeNode[] nodes)
        {
            foreach (var node in nodes)
                Add(node);
        }

        /// <summary>Every node of the collection and of their children, parents before children, as they were when asked (callers dispose them).</summary>
        public IEnumerable<NTreeNode> GetAllTreeNodes()
        {
            foreach (var node in this.ToList())
            {
                yield return node;
                foreach (var child in node.Nodes.GetAllTreeNodes())
                    yield return child;
            }
        }

        /// <summary>Puts the nodes in the order the comparer gives.</summary>
        public void Sort(IComparer comparer)
        {
            var sorted = this.OrderBy(node => node, Comparer<NTreeNode>.Create(comparer.Compare)).ToList();
            Items.Clear();
            ViewNodes?.Clear();
            foreach (var node in sorted)
            {
                Items.Add(node);
                ViewNodes?.Add(node.View);
            }
        }

        protected override void InsertItem(int index, NTreeNode item)
        {
            item.Owner?.Remove(item);
            base.InsertItem(index, item);
            item.Owner = this;
            item.Parent = _ownerNode;
            ViewNodes?.Insert(index, item.View);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void SetItem(int index, NTreeNode item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            item.Owner = null;
            item.Parent = null;
            item.View.Remove();
            AfterRemove?.Invoke(this, EventArgs.Empty);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.Owner = null;
                item.Parent = null;
            }
            var removed = Count > 0;
            base.ClearItems();
            ViewNodes?.Clear();
            if (!removed) return;
            AfterRemove?.Invoke(this, EventArgs.Empty);
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>A Windows Forms tree view with a palette and a border.</summary>
    public class NTreeView : TreeView
    {
        public NPalette Palette { get; } = new NPalette();

        public NBorder Border { get; } = new NBorder();
    }

    /// <summary>Whether a scroll bar of a control shows; VisibleChanged follows it.</summary>
    public class NScrollBarState
    {
        private bool _visible;

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    VisibleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler VisibleChanged;
    }

    /// <summary>
    /// A tree view of light nodes: it reports selection (a handler may cancel a change), clicks, hovering and tooltips through
    /// ItemNotify.
    /// </summary>
    public class NTreeViewEx : TreeView
    {
        private NTreeNode _hoverNode;

        public NTreeViewEx()
        {
            Nodes = new NTreeNodeCollection(this);
            ShowNodeToolTips = true;
        }

        public new NTreeNodeCollection Nodes { get; }

        public NPalette Palette { get; } = new NPalette();

        public NBorder Border { get; } = new NBorder();

        public NStrokeInfo StrokeInfo { get; } = new NStrokeInfo();

        /// <summary>The vertical scroll bar: whether it shows, and when that changes.</summary>
        public NScrollBarState VerticalScroll { get; } = new NScrollBarState();

        /// <summary>The area the items are drawn in, without the scroll bars.</summary>
        public Rectangle ViewRectangle => ClientRectangle;

        /// <summary>Stops repainting until Resume, so that many changes show at once.</summary>
        public void Suspend() => BeginUpdate();

        public void Resume() => EndUpdate();

        public ItemDragDropMode ItemDragDropMode { get; set; }

        public ItemTextProcessMode ItemTextProcessMode { get; set; }

        public new NTreeNode SelectedNode
        {
            get => base.SelectedNode?.Tag as NTreeNode;
            set => base.SelectedNode = value?.View;
        }

        /// <summary>The selected nodes (one at most).</summary>
        public NTreeNode[] SelectedNodes => SelectedNode == null ? new NTreeNode[0] : new[] { SelectedNode };

        public event NLightUIItemNotifyEventHandler ItemNotify;

        internal TreeNodeCollection ViewNodes => base.Nodes;

        /// <summary>Raises ItemNotify for a node; returns the notification so that its Handled flag can be read.</summary>
        protected NLightUIItemNotifyData Notify(NTreeNode node, int code)
        {
            var data = new NLightUIItemNotifyData(node, code);
            ItemNotify?.Invoke(this, data);
            return data;
        }

        /// <summary>The scroll bar takes its width from the client area while it shows.</summary>
        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            VerticalScroll.Visible = Width - ClientSize.Width >= SystemInformation.VerticalScrollBarWidth;
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);
            if (!e.Cancel && e.Node?.Tag is NTreeNode node)
                e.Cancel = Notify(node, NLightUINotifyData.ItemNotifySelectionChanging).Cancel;
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (e.Node?.Tag is NTreeNode node)
                Notify(node, NTreeViewExUINotifyCode.ChangeSelection);
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            if (!(e.Node.Tag is NTreeNode node))
                return;
            if (e.Button == MouseButtons.Right)
                Notify(node, NTreeViewExUINotifyCode.RightClick);
            else
                Notify(node, (int)ItemEvent.Click);
        }

        protected override void OnNodeMouseDoubleClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseDoubleClick(e);
            if (e.Node.Tag is NTreeNode node)
                Notify(node, (int)ItemEvent.DoubleClick);
        }

        /// <summary>
        /// Asks for a node's tooltip when the pointer comes onto it, before the base tree shows the node's tooltip text; over
        /// no node the hovered node is forgotten, so that coming back asks again.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            var node = GetNodeAt(e.Location)?.Tag as NTreeNode;
            if (node != null && node != _hoverNode)
            {
                Notify(node, (int)ItemEvent.MouseMove);
                Notify(node, NTreeViewExUINotifyCode.QueryTooltipInfo);
                var tooltip = node.TooltipInfo;
                node.View.ToolTipText = tooltip == null ? string.Empty : NTooltipInfo.PlainLines(tooltip.CaptionText, tooltip.ContentText, tooltip.FooterText);
            }
            _hoverNode = node;
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _hoverNode = null;
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            if (ItemDragDropMode == ItemDragDropMode.AllowContentDrag && (e.Item as TreeNode)?.Tag is NTreeNode node)
                DoDragDrop(new DataObject(typeof(NTreeNode).FullName, node), DragDropEffects.Copy | DragDropEffects.Move);
        }
    }

    /// <summary>A column of a tree list.</summary>
    public class NTreeListColumn
    {
        public Nevron.UI.NImageAndTextItem Header { get; } = new Nevron.UI.NImageAndTextItem();
    }

    /// <summary>A cell of a tree list node, in one of the list's columns.</summary>
    public class NTreeListNodeSubItem
    {
        public NTreeListColumn Column { get; set; }

        public virtual string Text => string.Empty;
    }

    /// <summary>A cell that shows a text.</summary>
    public class NTreeListNodeStringSubItem : NTreeListNodeSubItem
    {
        private readonly string _text;

        public NTreeListNodeStringSubItem(string text)
        {
            _text = text ?? string.Empty;
        }

        public override string Text => _text;
    }

    /// <summary>A node of a tree list: its cells show side by side in its text.</summary>
    public class NTreeListNode : NTreeNode
    {
        public NTreeListNode()
        {
            var subItems = new System.Collections.ObjectModel.ObservableCollection<NTreeListNodeSubItem>();
            subItems.CollectionChanged += (_, _) => base.Text = string.Join("    ", subItems.Select(item => item.Text));
            SubItems = subItems;
        }

        public IList<NTreeListNodeSubItem> SubItems { get; }
    }

    /// <summary>A tree view with columns; the stand-in shows the nodes' texts.</summary>
    public class NTreeList : NTreeViewEx
    {
        public List<NTreeListColumn> Columns { get; } = new List<NTreeListColumn>();
        public bool ShowRowHeader { get; set; }
        public ItemSelectionMode SelectionMode { get; set; }
        public TreeListNodeNotesStyle NotesStyle { get; set; }
    }
}

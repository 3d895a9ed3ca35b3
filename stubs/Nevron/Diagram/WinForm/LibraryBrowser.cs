// Stand-in for the diagram library's library browser (Nevron.Diagram.WinForm): groups of masters shown in lists that masters are dragged from.
using System.Drawing;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;

namespace Nevron.Diagram.WinForm
{
    public enum LibraryViewStyle { Detail, Details = Detail, Detailed = Detail, List, Thumbnail, Thumbnails = Thumbnail }

    /// <summary>The list of a library document's masters, loaded again whenever the document's views are refreshed; dragging an item starts a drag of its master.</summary>
    public class NLibraryView : ListView
    {
        private NLibraryDocument _document;

        public NLibraryView()
        {
            View = System.Windows.Forms.View.List;
            Dock = DockStyle.Fill;
            HeaderStyle = ColumnHeaderStyle.None;
            MultiSelect = false;
            Selection = new NSelection(_ => { }, _ => { });
            Tools.Add(new NLibraryMoveTool { Name = NDWFR.ToolLibraryMove });
        }

        public NLibraryDocument Document
        {
            get => _document;
            set
            {
                if (_document != null) _document.ViewsRefreshed -= Reload;
                _document = value;
                if (_document != null) _document.ViewsRefreshed += Reload;
                Reload();
            }
        }

        public NSelection Selection { get; }

        public List<NTool> Tools { get; } = new List<NTool>();

        /// <summary>Puts the tool in the place of the one with the name.</summary>
        public void ReplaceTool(string name, NTool tool, bool keepEnabled)
        {
            tool.Name = name;
            int index = Tools.FindIndex(t => t.Name == name);
            if (index < 0) Tools.Add(tool);
            else Tools[index] = tool;
        }

        /// <summary>Shows the masters in the view; the details view lists their names in a column of its own.</summary>
        public void ShowAs(View view)
        {
            Columns.Clear();
            if (view == System.Windows.Forms.View.Details)
                Columns.Add(string.Empty, Math.Max(ClientSize.Width, 200));
            View = view;
        }

        /// <summary>Shows the document's masters again.</summary>
        public void Reload()
        {
            Items.Clear();
            if (_document == null) return;
            foreach (var master in _document.Masters) Items.Add(new ListViewItem(master.Name ?? string.Empty) { Tag = master, ToolTipText = master.Prompt });
        }

        /// <summary>The selection follows the selected items before the view tells of the change.</summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            Selection.SingleSelect(new NNodeList(SelectedItems.Cast<ListViewItem>().Select(i => (INNode)i.Tag)));
            base.OnSelectedIndexChanged(e);
        }

        /// <summary>A double click opens the master under the mouse when it is one that opens, such as a folder of the library.</summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            (GetItemAt(e.X, e.Y)?.Tag as Owen.ExternalInterfaces.ILibraryMaster)?.ProcessDoubleClick();
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            if ((e.Item as ListViewItem)?.Tag is NMaster master && Tools.OfType<NLibraryMoveTool>().FirstOrDefault(t => t.Enabled) is { } tool)
                tool.StartDrag(this, master);
        }
    }

    /// <summary>The tool of a library view that drags a master out of the view, onto a drawing.</summary>
    public class NLibraryMoveTool : NTool
    {
        /// <summary>Starts dragging a copy of the master.</summary>
        public virtual void StartDrag(NLibraryView view, NMaster master)
        {
            view.DoDragDrop(new DataObject(NLibraryDataObject.Format, new NLibraryDataObject(master)), DragDropEffects.Copy);
        }
    }

    /// <summary>A band of the browser: one library document and its view.</summary>
    public class NLibraryGroup : NNavigationPaneBand, IDisposable
    {
        private NLibraryDocument _document;

        internal NLibraryGroup(NLibraryDocument document)
        {
            View = new NLibraryView();
            Document = document;
        }

        public string Name { get; set; }

        public string Text => _document?.Info.Title ?? Name;

        public Image Image { get; set; }

        public Image SmallImage { get; set; }

        public NLibraryView View { get; }

        public NLibraryDocument Document
        {
            get => _document;
            set
            {
                _document = value;
                View.Document = value;
            }
        }

        public void Dispose() => View.Dispose();
    }

    /// <summary>Shows library groups one above the other; the selected group shows its masters.</summary>
    public class NLibraryBrowser : Panel, System.ComponentModel.ISupportInitialize
    {
        private readonly List<NLibraryGroup> _bands = new List<NLibraryGroup>();
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
        private int _selectedIndex = -1;

        public NLibraryBrowser()
        {
            Controls.Add(_buttons);
        }

        /// <summary>Holds the layout back while a designer sets the browser up.</summary>
        public void BeginInit() => SuspendLayout();

        public void EndInit() => ResumeLayout();

        public NLibraryGroup[] Bands => _bands.ToArray();

        public LibraryViewStyle ViewStyle
        {
            get => _viewStyle;
            set
            {
                _viewStyle = value;
                foreach (var band in _bands) band.View.ShowAs(ToView(value));
            }
        }

        private LibraryViewStyle _viewStyle = LibraryViewStyle.List;

        private static View ToView(LibraryViewStyle style) => style == LibraryViewStyle.Detail ? System.Windows.Forms.View.Details
            : style == LibraryViewStyle.Thumbnail ? System.Windows.Forms.View.LargeIcon : System.Windows.Forms.View.List;

        public NPalette Palette { get; } = new NPalette();

        /// <summary>The caption shown above the bands.</summary>
        public Nevron.UI.NImageAndTextItem CaptionItem { get; } = new Nevron.UI.NImageAndTextItem();

        /// <summary>The context menu of the groups, if any.</summary>
        public NContextMenu ContextMenuGroup { get; set; }

        /// <summary>Whether the browser offers its display options command.</summary>
        public bool DisplayOptionsCommand { get; set; }

        public bool IsCollapsible { get; set; }

        public bool DrawBorder { get; set; }

        public int ButtonsPreferredHeight { get; set; }

        public event EventHandler SelectedBandChanged;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (value == _selectedIndex || value >= _bands.Count) return;
                if (_selectedIndex >= 0 && _selectedIndex < _bands.Count) Controls.Remove(_bands[_selectedIndex].View);
                _selectedIndex = value;
                if (value >= 0)
                {
                    Controls.Add(_bands[value].View);
                    _bands[value].View.BringToFront();
                }
                SelectedBandChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The group that is open.</summary>
        public NLibraryGroup ExpandedGroup => _selectedIndex >= 0 && _selectedIndex < _bands.Count ? _bands[_selectedIndex] : null;

        /// <summary>The group that is open; setting it opens another.</summary>
        public NLibraryGroup ActiveBand
        {
            get => ExpandedGroup;
            set => SelectedIndex = _bands.IndexOf(value);
        }

        /// <summary>Adds a group for the library document.</summary>
        public NLibraryGroup OpenLibraryGroup(NLibraryDocument document)
        {
            var group = new NLibraryGroup(document);
            group.View.ShowAs(ToView(_viewStyle));
            _bands.Add(group);
            var button = new Button { Text = group.Text, AutoSize = true, Tag = group };
            button.Click += (s, e) => SelectedIndex = _bands.IndexOf(group);
            _buttons.Controls.Add(button);
            if (_selectedIndex < 0) SelectedIndex = 0;
            return group;
        }

        public void ClearBands()
        {
            SelectedIndex = -1;
            _bands.Clear();
            _buttons.Controls.Clear();
        }
    }
}

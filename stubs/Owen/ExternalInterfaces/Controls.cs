// Stand-in for the maker's controls (Owen.ExternalInterfaces): a tree view that hints where a dragged item goes, a binding that knows the errors of its source, and a panel that holds a view under its toolbar.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace Owen.ExternalInterfaces
{
    /// <summary>A tree view whose items can be dragged; while something is dragged over it, the node under the cursor is selected as a hint.</summary>
    public class TreeViewDragDrop : NTreeViewEx
    {
        public bool ShowDragDropHints { get; set; }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            if (ShowDragDropHints)
            {
                var node = GetNodeAt(PointToClient(new Point(drgevent.X, drgevent.Y)));
                if (node != null)
                {
                    ((TreeView)this).SelectedNode = node;
                }
            }
        }
    }

    /// <summary>A binding whose data source tells the errors of its properties.</summary>
    public class BindingEx : Binding
    {
        public BindingEx(string propertyName, object dataSource, string dataMember, IDataErrorInfo errorInfo)
            : base(propertyName, dataSource, dataMember, true, DataSourceUpdateMode.OnPropertyChanged)
        {
            ErrorInfo = errorInfo;
        }

        public BindingEx(string propertyName, object dataSource, string dataMember, IDataErrorInfo errorInfo,
            bool formattingEnabled, DataSourceUpdateMode dataSourceUpdateMode)
            : base(propertyName, dataSource, dataMember, formattingEnabled, dataSourceUpdateMode)
        {
            ErrorInfo = errorInfo;
        }

        public IDataErrorInfo ErrorInfo { get; }

        /// <summary>The error the data source reports for the bound property, or an empty text.</summary>
        public string Error => ErrorInfo?[BindingMemberInfo.BindingField] ?? string.Empty;
    }

    /// <summary>
    /// A panel that shows one control (its content) under a toolbar of commands for it. The toolbar's Tag names the
    /// panel, so a command clicked on the toolbar finds the panel and the content it works on.
    /// </summary>
    public class PanelCommands : Panel
    {
        private Control _content;
        private NToolbar _toolbar;

        public Color BorderColor { get; set; }

        /// <summary>The control shown in the panel; it fills the room the toolbar leaves.</summary>
        public Control Content
        {
            get => _content;
            set
            {
                if (_content == value) return;
                if (_content != null) Controls.Remove(_content);
                _content = value;
                if (_content != null)
                {
                    _content.Dock = DockStyle.Fill;
                    Controls.Add(_content);
                    _content.BringToFront();
                }
            }
        }

        /// <summary>The toolbar shown at the top of the panel.</summary>
        public NToolbar Toolbar
        {
            get => _toolbar;
            set
            {
                if (_toolbar == value) return;
                if (_toolbar != null) Controls.Remove(_toolbar);
                _toolbar = value;
                if (_toolbar != null)
                {
                    _toolbar.Dock = DockStyle.Top;
                    Controls.Add(_toolbar);
                    _toolbar.SendToBack();
                }
            }
        }

        /// <summary>The panel whose toolbar holds the command, directly or in a drop-down, or null.</summary>
        public static PanelCommands GetPanelCommands(NCommand command)
        {
            var owner = command?.Owner;
            while (owner is NCommand parent)
            {
                owner = parent.Owner;
            }
            return owner is NToolbar toolbar
                ? toolbar.Tag as PanelCommands ?? FindParentPanel(toolbar)
                : null;
        }

        private static PanelCommands FindParentPanel(Control control)
        {
            for (var parent = control.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is PanelCommands panel) return panel;
            }
            return null;
        }
    }
}

// Stand-in for the UI suite's docking zones and panels (Nevron.UI.WinForm.Docking): a tree of zones that the dock manager lays out on its form.
using System.Drawing;

namespace Nevron.UI.WinForm.Docking
{
    /// <summary>Where a docking panel stands.</summary>
    public enum DockState
    {
        Hidden,
        Docked,
        Floating,
        AutoHide,
        AutoHideLeft,
        AutoHideRight
    }

    /// <summary>The side of the form an auto-hidden panel is kept at.</summary>
    public enum AutoHideLocation
    {
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>The buttons of the document tab strip.</summary>
    public enum DocumentStripButtons
    {
        None,
        CloseSelectedTab
    }

    /// <summary>The preferred size of a zone or panel.</summary>
    public class NSizeInfo
    {
        public Size PrefferedSize { get; set; } = new Size(200, 200);
    }

    /// <summary>
    /// A zone of the docking layout: its children stand side by side (horizontal) or one above the other (vertical).
    /// </summary>
    public class NDockZone
    {
        private readonly List<NDockZone> _children = new List<NDockZone>();

        public NDockZone()
        {
        }

        public NDockZone(Orientation orientation)
        {
            Orientation = orientation;
        }

        /// <summary>The identifier of the zone in a saved layout.</summary>
        public Guid ID { get; internal set; } = Guid.NewGuid();

        public string Name { get; set; }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        /// <summary>The place of the zone among the children of its parent.</summary>
        public int Index { get; set; }

        public NSizeInfo SizeInfo { get; set; } = new NSizeInfo();

        internal NDockZone ParentZone { get; private set; }

        internal IReadOnlyList<NDockZone> Children => _children;

        /// <summary>The manager whose layout holds the zone.</summary>
        internal NDockManager Manager { get; set; }

        public void AddChild(NDockZone child) => InsertChild(_children.Count, child);

        internal void InsertChild(int index, NDockZone child)
        {
            child.ParentZone?.RemoveChild(child);
            child.ParentZone = this;
            _children.Insert(Math.Min(index, _children.Count), child);
            GetManager()?.RequestLayout();
        }

        internal void RemoveChild(NDockZone child)
        {
            if (_children.Remove(child))
                child.ParentZone = null;
            GetManager()?.RequestLayout();
        }

        internal void ClearChildren()
        {
            foreach (var child in _children)
                child.ParentZone = null;
            _children.Clear();
        }

        /// <summary>The manager of the root zone this zone belongs to.</summary>
        internal NDockManager GetManager()
        {
            var zone = this;
            while (zone.ParentZone != null)
                zone = zone.ParentZone;
            return zone.Manager;
        }

        /// <summary>Whether the zone or one of its descendants is the given zone.</summary>
        internal bool Contains(NDockZone zone)
        {
            return zone == this || _children.Any(child => child.Contains(zone));
        }

        /// <summary>
        /// Docks a zone at a side of this one. A zone of the matching orientation takes it as its first or last child, another
        /// zone first moves its children into an inner zone; the host of panels or documents is replaced by a new zone that
        /// holds both (a host outside any layout has no side to dock at).
        /// </summary>
        internal void DockChild(NDockZone zone, DockStyle style)
        {
            var orientation = style == DockStyle.Left || style == DockStyle.Right ? Orientation.Horizontal : Orientation.Vertical;
            var atStart = style == DockStyle.Left || style == DockStyle.Top;
            if (IsContainer && (Orientation == orientation || _children.Count < 2))
            {
                Orientation = orientation;
                InsertChild(atStart ? 0 : _children.Count, zone);
                return;
            }
            if (IsContainer)
            {
                var inner = new NDockZone(Orientation);
                foreach (var child in _children.ToArray())
                    inner.AddChild(child);
                Orientation = orientation;
                AddChild(inner);
                InsertChild(atStart ? 0 : 1, zone);
                return;
            }
            var parent = ParentZone;
            if (parent == null)
                return;
            var index = parent._children.IndexOf(this);
            var wrapper = new NDockZone(orientation) { SizeInfo = SizeInfo };
            parent.RemoveChild(this);
            wrapper.AddChild(this);
            wrapper.InsertChild(atStart ? 0 : 1, zone);
            parent.InsertChild(index, wrapper);
        }

        /// <summary>Whether the zone holds other zones (false for the hosts of panels and documents).</summary>
        internal virtual bool IsContainer => true;
    }

    /// <summary>A zone that shows docking panels, as tabs when there are several.</summary>
    public class NDockingPanelHost : NDockZone
    {
        private readonly List<NDockingPanel> _panels = new List<NDockingPanel>();

        public NDockingPanelHost()
        {
        }

        public NDockingPanelHost(Orientation orientation)
            : base(orientation)
        {
        }

        /// <summary>The index of the panel shown when the host shows tabs.</summary>
        public int SelectedIndex { get; set; }

        internal IReadOnlyList<NDockingPanel> Panels => _panels;

        internal override bool IsContainer => false;

        public void AddChild(NDockingPanel panel) => InsertPanel(_panels.Count, panel);

        internal void InsertPanel(int index, NDockingPanel panel)
        {
            panel.Host?.RemovePanel(panel);
            panel.CloseFloatingWindow();
            panel.Host = this;
            panel.DockState = DockState.Docked;
            _panels.Insert(Math.Min(index, _panels.Count), panel);
            GetManager()?.RequestLayout();
        }

        internal void RemovePanel(NDockingPanel panel)
        {
            if (_panels.Remove(panel))
                panel.Host = null;
            if (_panels.Count == 0)
                ParentZone?.RemoveChild(this);
            GetManager()?.RequestLayout();
        }
    }

    /// <summary>The zone that shows the documents of the document manager.</summary>
    public class NDocumentViewHost : NDockZone
    {
        internal NDocumentViewHost(NDocumentManager manager)
        {
            DocumentManager = manager;
        }

        internal NDocumentManager DocumentManager { get; }

        internal override bool IsContainer => false;
    }

    /// <summary>The container of a manager's layout: it holds the root zone.</summary>
    public class NDockingPanelContainer
    {
        internal NDockingPanelContainer(NDockManager manager)
        {
            RootZone = new NDockZone { Manager = manager };
        }

        public Guid ID { get; } = Guid.NewGuid();

        public string Key { get; set; } = "Root";

        public NDockZone RootZone { get; internal set; }
    }

    /// <summary>Arguments of a docking panel's events.</summary>
    public class PanelEventArgs : EventArgs
    {
        public PanelEventArgs(INDockingPanel panel)
        {
            Panel = panel;
        }

        public INDockingPanel Panel { get; }
    }

    public delegate void PanelEventHandler(object sender, PanelEventArgs e);

    /// <summary>A panel that can be docked, auto-hidden, floated and closed.</summary>
    public interface INDockingPanel : IDisposable
    {
        string Key { get; set; }
        string Text { get; set; }
        bool Visible { get; set; }
        DockState DockState { get; }
        void PerformDock(NDockZone zone, DockStyle style);
        void AutoHide(AutoHideLocation location);
        void Float();
        void Float(Rectangle bounds);
        void Display();
        void Activate();
        void Close();
    }

    /// <summary>
    /// A panel of the docking layout. Docked and auto-hidden panels show in their zone (an auto-hidden one stays docked at its
    /// side); a floating one shows in a tool window of its own.
    /// </summary>
    public class NDockingPanel : Panel, INDockingPanel
    {
        private Form _floatingWindow;
        private NDockingPanelHost _closedHost;
        private NDockZone _closedHostParent;
        private int _closedHostIndex;

        public NDockingPanel()
        {
            base.Dock = DockStyle.Fill;
        }

        public string Key { get; set; }

        public NSizeInfo SizeInfo { get; set; } = new NSizeInfo();

        /// <summary>The state the panel takes when it is shown with no place of its own.</summary>
        public DockState PrefferedState { get; set; } = DockState.Docked;

        public DockState DockState { get; internal set; } = DockState.Hidden;

        /// <summary>The side the panel was last docked at; the panel itself fills its place.</summary>
        public new DockStyle Dock { get; set; } = DockStyle.None;

        /// <summary>Whether the panel stands anywhere (docked, auto-hidden or floating) rather than closed.</summary>
        public new bool Visible
        {
            get => DockState != DockState.Hidden;
            set => base.Visible = value;
        }

        /// <summary>The host that shows the panel while it is docked.</summary>
        internal NDockingPanelHost Host { get; set; }

        /// <summary>The manager the panel is registered with.</summary>
        internal NDockManager Manager { get; set; }

        public event PanelEventHandler Closed;

        /// <summary>Docks the panel at a side of a zone.</summary>
        public void PerformDock(NDockZone zone, DockStyle style)
        {
            var manager = zone.GetManager() ?? Manager;
            manager?.RegisterDockPanel(this);
            Dock = style;
            CloseFloatingWindow();
            Host?.RemovePanel(this);
            if (zone is NDockingPanelHost host)
                host.AddChild(this);
            else
            {
                var newHost = new NDockingPanelHost { SizeInfo = SizeInfo };
                newHost.AddChild(this);
                zone.DockChild(newHost, style);
            }
            Visible = true;
        }

        /// <summary>Keeps the panel at a side of the form: it stays docked there, in the auto-hide state.</summary>
        public void AutoHide(AutoHideLocation location)
        {
            if (Host == null && Manager != null)
                PerformDock(Manager.RootContainer.RootZone, ToDockStyle(location));
            DockState = location switch
            {
                AutoHideLocation.Left => DockState.AutoHideLeft,
                AutoHideLocation.Right => DockState.AutoHideRight,
                _ => DockState.AutoHide
            };
        }

        /// <summary>Shows the panel in a tool window of its own.</summary>
        public void Float()
        {
            Host?.RemovePanel(this);
            if (_floatingWindow == null)
            {
                _floatingWindow = new Form
                {
                    FormBorderStyle = FormBorderStyle.SizableToolWindow,
                    ShowInTaskbar = false,
                    Text = Text,
                    ClientSize = SizeInfo.PrefferedSize,
                    StartPosition = FormStartPosition.CenterParent,
                    Owner = Manager?.Form
                };
                _floatingWindow.FormClosing += (_, e) =>
                {
                    if (e.CloseReason != CloseReason.UserClosing)
                        return;
                    e.Cancel = true;
                    Close();
                };
            }
            base.Dock = DockStyle.Fill;
            _floatingWindow.Controls.Add(this);
            Visible = true;
            DockState = DockState.Floating;
            _floatingWindow.Show();
        }

        /// <summary>Shows the panel in a tool window of its own, placed at the given bounds.</summary>
        public void Float(Rectangle bounds)
        {
            Float();
            _floatingWindow.Bounds = bounds;
        }

        /// <summary>
        /// Shows the panel: in front of its host's other panels while it is docked, back in the host it was closed from, or in its
        /// preferred state (floating); a panel with no place stays hidden.
        /// </summary>
        public void Display()
        {
            if (DockState != DockState.Hidden)
            {
                Visible = true;
                if (Host != null)
                {
                    Host.SelectedIndex = Host.Panels.ToList().IndexOf(this);
                    Manager?.RequestLayout();
                }
                return;
            }
            if (_closedHostParent?.GetManager() != null)
            {
                if (_closedHost.ParentZone == null)
                    _closedHostParent.InsertChild(Math.Min(_closedHostIndex, _closedHostParent.Children.Count), _closedHost);
                _closedHost.AddChild(this);
                Visible = true;
            }
            else if (PrefferedState == DockState.Floating)
                Float();
        }

        /// <summary>Shows the panel and brings it to the front of its host.</summary>
        public void Activate()
        {
            Display();
            _floatingWindow?.Activate();
            Focus();
        }

        /// <summary>Hides the panel, remembering the host it stood in, and raises Closed.</summary>
        public void Close()
        {
            if (DockState == DockState.Hidden)
                return;
            _closedHost = Host;
            _closedHostParent = Host?.ParentZone;
            _closedHostIndex = _closedHostParent?.Children.ToList().IndexOf(Host) ?? 0;
            Host?.RemovePanel(this);
            CloseFloatingWindow();
            Parent?.Controls.Remove(this);
            DockState = DockState.Hidden;
            Visible = false;
            Closed?.Invoke(this, new PanelEventArgs(this));
        }

        /// <summary>Takes the panel out of its tool window, if it floats, and hides the window.</summary>
        internal void CloseFloatingWindow()
        {
            if (_floatingWindow == null)
                return;
            _floatingWindow.Controls.Remove(this);
            _floatingWindow.Hide();
        }

        private static DockStyle ToDockStyle(AutoHideLocation location) => location switch
        {
            AutoHideLocation.Left => DockStyle.Left,
            AutoHideLocation.Top => DockStyle.Top,
            AutoHideLocation.Right => DockStyle.Right,
            _ => DockStyle.Bottom
        };

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Host?.RemovePanel(this);
                _floatingWindow?.Dispose();
                _floatingWindow = null;
            }
            base.Dispose(disposing);
        }
    }
}

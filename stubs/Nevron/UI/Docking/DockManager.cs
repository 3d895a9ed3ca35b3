// Stand-in for the UI suite's dock manager (Nevron.UI.WinForm.Docking): it lays its zones out on the host form with Windows Forms docking and splitters.
using System.ComponentModel;
using Nevron.UI.WinForm.Controls;

namespace Nevron.UI.WinForm.Docking
{
    /// <summary>The look of the document tab strip.</summary>
    public class NDocumentStyle
    {
        public DocumentStripButtons StripButtons { get; set; } = DocumentStripButtons.CloseSelectedTab;
    }

    /// <summary>
    /// Lays the docking panels and the documents out on its form: the zones become panels docked side by side with splitters
    /// between them, the hosts of several panels become tab controls and the documents show as tabs.
    /// </summary>
    public class NDockManager : Component, ISupportInitialize
    {
        private readonly List<NDockingPanel> _panels = new List<NDockingPanel>();
        private readonly Panel _rootHost = new Panel { Dock = DockStyle.Fill };
        private readonly List<Control> _layoutControls = new List<Control>();
        private Form _form;
        private int _suspendCount;

        // The next two fields are set by reflection, under these names, by the framework state that saves or loads the layout.
#pragma warning disable CS0649
        /// <summary>The framework state that is saving or loading the layout; null at other times.</summary>
        private NDockingFrameworkState l111IIl1;

        /// <summary>Set while a saved layout is being loaded, so that the manager does not lay itself out part way.</summary>
        private bool lI1l1IIl1I;
#pragma warning restore CS0649

        /// <summary>The owner of the document view (the document manager).</summary>
        private readonly lII1I111I l11I1III1I;

        public NDockManager()
        {
            RootContainer = new NDockingPanelContainer(this);
            var documentManager = new NDocumentManager(this);
            l11I1III1I = documentManager;
            DocumentManager = documentManager;
        }

        public NDockManager(IContainer container)
            : this()
        {
            container?.Add(this);
        }

        public NPalette Palette { get; } = new NPalette();

        public NDocumentStyle DocumentStyle { get; } = new NDocumentStyle();

        public int RootContainerZIndex { get; set; }

        public int UndockToleranceSize { get; set; }

        /// <summary>The images of the document tabs.</summary>
        public ImageList ImageList
        {
            get => DocumentManager.DocumentView.ImageList;
            set => DocumentManager.DocumentView.ImageList = value;
        }

        public NDockingPanelContainer RootContainer { get; }

        public NDocumentManager DocumentManager { get; }

        /// <summary>The active document, as the document manager has it.</summary>
        public NUIDocument ActiveDocument
        {
            get => DocumentManager.ActiveDocument;
            set => DocumentManager.ActiveDocument = value;
        }

        /// <summary>The form the layout is shown on.</summary>
        public Form Form
        {
            get => _form;
            set
            {
                _rootHost.Parent = null;
                _form = value;
                if (_form != null)
                {
                    _form.Controls.Add(_rootHost);
                    _rootHost.BringToFront();
                }
                RequestLayout();
            }
        }

        public int Left => _rootHost.Left;

        public int Top => _rootHost.Top;

        public void BeginInit() => SuspendPainting();

        public void EndInit() => ResumePainting(true);

        /// <summary>Stops laying the layout out until ResumePainting.</summary>
        public void SuspendPainting() => _suspendCount++;

        /// <summary>Lays the layout out again once every SuspendPainting has been resumed.</summary>
        public void ResumePainting(bool update)
        {
            if (_suspendCount > 0)
                _suspendCount--;
            if (update)
                RequestLayout();
        }

        public void StartBatchOperation() => SuspendPainting();

        public void EndBatchOperation() => ResumePainting(true);

        public void SuspendLayout() => _rootHost.SuspendLayout();

        public void ResumeLayout(bool performLayout) => _rootHost.ResumeLayout(performLayout);

        /// <summary>Lays the whole layout out again.</summary>
        public void NotifyTotalUpdate() => RequestLayout();

        /// <summary>Takes a panel under the manager, so that GetPanelByKey finds it.</summary>
        internal void RegisterDockPanel(INDockingPanel panel)
        {
            if (panel is NDockingPanel dockingPanel && !_panels.Contains(dockingPanel))
            {
                dockingPanel.Manager = this;
                _panels.Add(dockingPanel);
            }
        }

        public void UnregisterDockPanel(INDockingPanel panel)
        {
            if (panel is NDockingPanel dockingPanel && _panels.Remove(dockingPanel))
                dockingPanel.Manager = null;
        }

        /// <summary>The registered panel with the given key, or null.</summary>
        public INDockingPanel GetPanelByKey(string key) => _panels.FirstOrDefault(panel => panel.Key == key);

        /// <summary>Empties the root zone: every docked panel is taken out of the layout and hidden.</summary>
        public void ResetLayout()
        {
            DetachLayoutControls();
            foreach (var panel in _panels.Where(panel => panel.Host != null).ToArray())
            {
                panel.Host.RemovePanel(panel);
                panel.DockState = DockState.Hidden;
            }
            RootContainer.RootZone.ClearChildren();
            RequestLayout();
        }

        /// <summary>The layout as data: the zone tree and where each registered panel stands.</summary>
        public object GetSerializationData()
        {
            var data = new NDockManagerData
            {
                RootContainerData = new NDockingPanelContainerData
                {
                    Key = RootContainer.Key,
                    ID = RootContainer.ID,
                    Type = typeof(NDockingPanelContainer),
                    IsSaved = l111IIl1 != null,
                    RootZoneData = NDockZoneData.From(RootContainer.RootZone)
                },
                AutoHideStripsData = new NAutoHideStripsData { IsSaved = l111IIl1 != null, Type = typeof(NDockZone) }
            };
            foreach (var panel in _panels.Where(panel => panel.Key != null))
            {
                data.PanelStates[panel.Key] = new NDockingPanelState
                {
                    ContainerID = RootContainer.ID,
                    ZoneID = panel.Host?.ID ?? Guid.Empty,
                    Index = panel.Host?.Panels.ToList().IndexOf(panel) ?? -1,
                    State = panel.DockState,
                    StateSaved = l111IIl1 != null
                };
            }
            return data;
        }

        /// <summary>Puts a saved zone tree in place of the current one; the panels then take their saved places.</summary>
        internal void LoadLayout(NDockManagerData data)
        {
            DetachLayoutControls();
            foreach (var panel in _panels.Where(panel => panel.Host != null).ToArray())
                panel.Host.RemovePanel(panel);
            RootContainer.RootZone.ClearChildren();
            var zones = new Dictionary<Guid, NDockZone>();
            if (data.RootContainerData?.RootZoneData is NDockZoneData rootData)
            {
                RootContainer.RootZone.Orientation = rootData.Orientation;
                RootContainer.RootZone.ID = rootData.ID;
                zones[rootData.ID] = RootContainer.RootZone;
                foreach (NDockZoneData child in rootData.Children)
                    RootContainer.RootZone.AddChild(child.CreateZone(this, zones));
            }
            foreach (var entry in data.PanelStates.OrderBy(entry => entry.Value.Index))
            {
                if (!(GetPanelByKey(entry.Key) is NDockingPanel panel))
                    continue;
                if (zones.TryGetValue(entry.Value.ZoneID, out var zone) && zone is NDockingPanelHost host)
                {
                    host.AddChild(panel);
                    // An auto-hidden panel keeps its place in the zone and its side of the form.
                    if (entry.Value.State >= DockState.AutoHide)
                        panel.DockState = entry.Value.State;
                }
                else if (entry.Value.State == DockState.Floating)
                    panel.Float();
                else
                    panel.Close();
            }
            RequestLayout();
        }

        /// <summary>Lays the layout out now, or once painting is resumed.</summary>
        internal void RequestLayout()
        {
            if (_suspendCount > 0 || lI1l1IIl1I || _form == null)
                return;
            _rootHost.SuspendLayout();
            DetachLayoutControls();
            RegisterPanels(RootContainer.RootZone);
            var content = Build(RootContainer.RootZone);
            if (content != null)
            {
                content.Dock = DockStyle.Fill;
                _rootHost.Controls.Add(content);
            }
            _rootHost.ResumeLayout(true);
            _rootHost.BringToFront();
        }

        private void RegisterPanels(NDockZone zone)
        {
            if (zone is NDockingPanelHost host)
            {
                foreach (var panel in host.Panels)
                    RegisterDockPanel(panel);
            }
            foreach (var child in zone.Children)
                RegisterPanels(child);
        }

        /// <summary>Makes the control that shows a zone; null when the zone shows nothing.</summary>
        private Control Build(NDockZone zone)
        {
            switch (zone)
            {
                case NDocumentViewHost documentHost:
                    return documentHost.DocumentManager.DocumentView;
                case NDockingPanelHost panelHost:
                    return BuildPanelHost(panelHost);
            }
            var parts = zone.Children
                .Select(child => (Zone: child, Control: Build(child)))
                .Where(part => part.Control != null)
                .ToList();
            if (parts.Count == 0)
                return null;
            if (parts.Count == 1)
                return parts[0].Control;
            var horizontal = zone.Orientation == Orientation.Horizontal;
            var fillIndex = parts.FindIndex(part => part.Zone.Contains(DocumentManager.DocumentViewHost));
            if (fillIndex < 0)
                fillIndex = parts.Count - 1;
            var container = NewLayoutControl(new Panel());
            var dockingOrder = new List<Control>();
            for (var i = 0; i < fillIndex; i++)
            {
                dockingOrder.Add(Edge(parts[i].Zone, parts[i].Control, horizontal ? DockStyle.Left : DockStyle.Top));
                dockingOrder.Add(NewLayoutControl(new Splitter { Dock = horizontal ? DockStyle.Left : DockStyle.Top }));
            }
            var rightSide = new List<Control>();
            for (var i = fillIndex + 1; i < parts.Count; i++)
            {
                rightSide.Add(NewLayoutControl(new Splitter { Dock = horizontal ? DockStyle.Right : DockStyle.Bottom }));
                rightSide.Add(Edge(parts[i].Zone, parts[i].Control, horizontal ? DockStyle.Right : DockStyle.Bottom));
            }
            rightSide.Reverse();
            dockingOrder.AddRange(rightSide);
            var fill = parts[fillIndex].Control;
            fill.Dock = DockStyle.Fill;
            container.Controls.Add(fill);
            for (var i = dockingOrder.Count - 1; i >= 0; i--)
                container.Controls.Add(dockingOrder[i]);
            return container;
        }

        private static Control Edge(NDockZone zone, Control control, DockStyle dock)
        {
            control.Dock = dock;
            var size = zone.SizeInfo.PrefferedSize;
            if (dock == DockStyle.Left || dock == DockStyle.Right)
                control.Width = size.Width;
            else
                control.Height = size.Height;
            return control;
        }

        private Control BuildPanelHost(NDockingPanelHost host)
        {
            var panels = host.Panels.Where(panel => panel.DockState != DockState.Hidden).ToList();
            if (panels.Count == 0)
                return null;
            if (panels.Count == 1)
            {
                ((Control)panels[0]).Dock = DockStyle.Fill;
                panels[0].Visible = true;
                var single = NewLayoutControl(new GroupBox { Text = panels[0].Text });
                single.Controls.Add(panels[0]);
                return single;
            }
            var tabs = (TabControl)NewLayoutControl(new TabControl());
            foreach (var panel in panels)
            {
                var page = new TabPage(panel.Text);
                ((Control)panel).Dock = DockStyle.Fill;
                panel.Visible = true;
                page.Controls.Add(panel);
                tabs.TabPages.Add(page);
            }
            tabs.SelectedIndex = Math.Max(0, Math.Min(host.SelectedIndex, panels.Count - 1));
            tabs.SelectedIndexChanged += (_, _) => host.SelectedIndex = tabs.SelectedIndex;
            return tabs;
        }

        private Control NewLayoutControl(Control control)
        {
            _layoutControls.Add(control);
            return control;
        }

        /// <summary>Takes the panels and the document view out of the controls of the last layout, then drops those controls.</summary>
        private void DetachLayoutControls()
        {
            foreach (var panel in _panels)
            {
                if (panel.Parent != null && _layoutControls.Contains(panel.Parent) || panel.Parent is TabPage page && _layoutControls.Contains(page.Parent))
                    panel.Parent.Controls.Remove(panel);
            }
            DocumentManager.DocumentView.Parent?.Controls.Remove(DocumentManager.DocumentView);
            _rootHost.Controls.Clear();
            foreach (var control in _layoutControls)
                control.Dispose();
            _layoutControls.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _rootHost.Dispose();
            base.Dispose(disposing);
        }
    }
}

// Stand-in for the diagram library's drawing view control (Nevron.Diagram.WinForm): paints the document plainly, scales, scrolls and hands input to its tools.
using System.Drawing;
using System.Drawing.Drawing2D;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;

namespace Nevron.Diagram.WinForm
{
    /// <summary>The names of the standard tools.</summary>
    public static class NDWFR
    {
        public const string ToolSelector = "Selector";
        public const string ToolMove = "Move";
        public const string ToolCreateConnector = "Create Connector";
        public const string ToolCreateText = "Create Text";
        public const string ToolDragDropTarget = "Drag Drop Target";
        public const string ToolKeyboard = "Keyboard";
        public const string ToolContextMenu = "Context Menu";
        public const string ToolPan = "Pan";
        public const string ToolLibraryMove = "Library Move";
    }

    public enum AutoStepMode { Fixed, Dynamic }

    public enum GridStyle { Lines, Dots }

    /// <summary>No node of the view's document has the identifier asked for.</summary>
    [Serializable]
    public class ElementNotFoundException : Exception
    {
        public ElementNotFoundException(Guid uniqueId)
            : base($"The element {uniqueId} is not in the document.")
        {
        }
    }

    /// <summary>The grid drawn under the document.</summary>
    public class NGrid
    {
        public bool Visible { get; set; } = true;

        public AutoStepMode CellSizeMode { get; set; }

        public GridStyle GridStyle { get; set; }

        public NSizeF FixedCellSize { get; set; } = new NSizeF(5f, 5f);
    }

    /// <summary>A ruler at an edge of the view.</summary>
    public class NRuler
    {
        public bool Visible { get; set; }
    }

    /// <summary>What the view shows besides the shapes.</summary>
    public class NGlobalVisibility
    {
        public bool ShowPorts { get; set; } = true;

        public bool ShowShadows { get; set; }

        public bool ShowGuidelines { get; set; }
    }

    public enum AppearanceChangeMode { None, Interactive }

    /// <summary>How selected shapes look.</summary>
    public class NInteractiveAppearance
    {
        public AppearanceChangeMode SelectedAppearanceChangeMode { get; set; }

        public bool ChangeSelectedText { get; set; }
    }

    public enum AutoScrollerMode { None, Auto }

    /// <summary>Scrolls the view when the mouse nears its edges while dragging.</summary>
    public class NAutoScroller
    {
        public int Time { get; set; }

        public AutoScrollerMode Mode { get; set; }

        public NMargins Margins { get; set; }
    }

    [Flags]
    public enum SnapTargetsMask { None = 0, Grid = 1, Rulers = 2, Guidelines = 4, Points = 8, Ports = 32 }

    /// <summary>What moved points snap to.</summary>
    public class NSnapTo
    {
        public bool Grid
        {
            get => (Mask & SnapTargetsMask.Grid) != 0;
            set => Mask = value ? Mask | SnapTargetsMask.Grid : Mask & ~SnapTargetsMask.Grid;
        }

        public SnapTargetsMask Mask { get; set; }
    }

    /// <summary>How near, in pixels, a point must be to snap to each kind of target.</summary>
    public class NSnapStrength
    {
        public float Grid { get; set; } = 5f;

        public float Ports { get; set; } = 5f;
    }

    /// <summary>Snaps points to the grid when asked.</summary>
    public class NSnapManager
    {
        public NSnapTo SnapTo { get; } = new NSnapTo();

        public NSnapStrength SnapStrength { get; } = new NSnapStrength();

        public bool Enabled { get; set; } = true;
    }

    /// <summary>The box that shows where dragged content will land.</summary>
    public class NPreview
    {
        public NRectangleF StartBounds { get; set; }

        public NRectangleF CurrentBounds { get; set; }
    }

    /// <summary>Holds the preview of a drag.</summary>
    public class NPreviewManager
    {
        public NPreview Preview { get; } = new NPreview();
    }

    /// <summary>The part of the scene a view shows.</summary>
    public class NViewport
    {
        internal NViewport(NRectangleF bounds)
        {
            Bounds = bounds;
        }

        /// <summary>The shown part in scene coordinates.</summary>
        public NRectangleF Bounds { get; }

        /// <summary>The shown part in scene coordinates, as the shapes' bounds are compared with it.</summary>
        public Rectangle ToRectangle() => Bounds.ToRectangle();
    }

    /// <summary>Where the mouse is, in device and scene coordinates.</summary>
    public class NMouseInfo
    {
        public NPointF DevicePoint { get; internal set; }

        public NPointF ScenePoint { get; internal set; }

        public MouseButtons Button { get; internal set; }
    }

    /// <summary>The tools of a view, found by name; a tool put in the collection works on the view.</summary>
    public class NToolCollection : System.Collections.ObjectModel.Collection<NTool>
    {
        private readonly NDrawingView _view;

        internal NToolCollection(NDrawingView view)
        {
            _view = view;
        }

        public NTool GetToolByName(string name) => this.FirstOrDefault(t => t.Name == name);

        protected override void InsertItem(int index, NTool item)
        {
            item.View = _view;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, NTool item)
        {
            item.View = _view;
            base.SetItem(index, item);
        }
    }

    /// <summary>Hands the view's input to the active tool, or to each enabled tool until one takes it.</summary>
    public class NController
    {
        internal NController(NDrawingView view)
        {
            View = view;
            Tools = new NToolCollection(view);
        }

        public NDrawingView View { get; }

        public NToolCollection Tools { get; }

        public NMouseInfo MouseInfo { get; } = new NMouseInfo();

        /// <summary>Where a mouse button last went down on the view.</summary>
        internal Point MouseDownPoint { get; set; }

        public NTool ActiveTool { get; internal set; }

        /// <summary>The application object the view belongs to.</summary>
        public object MainApp { get; set; }

        internal bool Dispatch(Func<NTool, bool> process)
        {
            var active = ActiveTool;
            if (active != null && active.Enabled && process(active)) return true;
            foreach (var tool in Tools.ToList())
            {
                if (tool == active || !tool.Enabled) continue;
                if (process(tool)) return true;
            }
            return false;
        }
    }

    /// <summary>A control that shows a document.</summary>
    public abstract class NView : Control, INView, INServiceProvider, INReferenceProvider
    {
        private NServiceManager _serviceManager = new NServiceManager();

        /// <summary>Makes what is not serialized: the service manager, through <see cref="CreateNonSerializedObjects"/>.</summary>
        protected NView()
        {
            CreateNonSerializedObjects();
        }

        public NServiceManager ServiceManager
        {
            get => _serviceManager;
            set => _serviceManager = value ?? throw new ArgumentNullException(nameof(value));
        }

        public NSelection Selection { get; protected set; }

        /// <summary>Repaints unless the view is being initialized.</summary>
        public virtual void SmartRefresh() => Invalidate();

        /// <summary>Scrolls so that the node with the id can be seen.</summary>
        public virtual void ScrollClientRectangleToNode(Guid uniqueId)
        {
        }

        public INService GetServiceOfType(Type type) => _serviceManager.GetServiceOfType(type);

        public object ProvideReference(Type referenceType) => referenceType.IsInstanceOfType(this) ? this : null;

        /// <summary>Recreates what is not serialized.</summary>
        public virtual void CreateNonSerializedObjects()
        {
        }

        /// <summary>Adds the services the view runs itself to its service manager; the stand-in view runs none of its own.</summary>
        protected virtual void CreateServices()
        {
        }
    }

    /// <summary>The drawing view: draws the document's layers plainly, scales and scrolls, and hands input to its tools.</summary>
    public class NDrawingView : NView
    {
        private NDrawingDocument _document;
        private float _scale = 1f;
        private NPointF _origin = new NPointF(-10f, -10f);
        private int _initCount;

        public NDrawingView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            AllowDrop = true;
            Controller = new NController(this);
            Selection = new NSelection(OnNodeSelected, OnNodeDeselected);
            foreach (var tool in new NTool[]
            {
                new NContextMenuTool(),
                new NCreateConnectorTool(),
                new NCreateTextTool(),
                new NPanTool(),
                new NSelectorTool(),
                new NMoveTool(),
                new NDragDropTargetTool(),
                new NKeyboardTool()
            })
                Controller.Tools.Add(tool);
        }

        public NDrawingDocument Document
        {
            get => _document;
            set
            {
                if (_document == value) return;
                _document?.DetachView(this);
                _document = value;
                _document?.AttachView(this);
                Selection.DeselectAll();
                Invalidate();
            }
        }

        public NController Controller { get; }

        public NPreviewManager PreviewManager { get; } = new NPreviewManager();

        public NGrid Grid { get; } = new NGrid();

        public NRuler HorizontalRuler { get; } = new NRuler();

        public NRuler VerticalRuler { get; } = new NRuler();

        public NGlobalVisibility GlobalVisibility { get; } = new NGlobalVisibility();

        public NInteractiveAppearance InteractiveAppearance { get; } = new NInteractiveAppearance();

        public NAutoScroller AutoScroller { get; } = new NAutoScroller();

        public NSnapManager SnapManager { get; } = new NSnapManager();

        public Color WindowBackColor { get; set; } = SystemColors.AppWorkspace;

        public bool LockRefresh { get; set; }

        public float ScaleX
        {
            get => _scale;
            set => Zoom(value);
        }

        public float ScaleY
        {
            get => _scale;
            set => Zoom(value);
        }

        /// <summary>Device pixels per scene millimetre at scale 1.</summary>
        private float PixelsPerUnit
        {
            get
            {
                using var g = CreateGraphics();
                return g.DpiX / 25.4f;
            }
        }

        /// <summary>Scene (document millimetres) to client pixels.</summary>
        public NMatrix2DF SceneToDevice
        {
            get
            {
                float s = _scale * PixelsPerUnit;
                return new NMatrix2DF(s, 0f, 0f, s, -_origin.X * s, -_origin.Y * s);
            }
        }

        public NMatrix2DF SceneToWorld => SceneToDevice;

        public NMatrix2DF DocumentWorldToDevice => SceneToDevice;

        public NMeasurementUnitConverter MeasurementUnitConverter
        {
            get
            {
                using var g = CreateGraphics();
                return new NMeasurementUnitConverter(g.DpiX, g.DpiY);
            }
        }

        /// <summary>The part of the scene the view shows.</summary>
        public NViewport Viewport => new NViewport(SceneToDevice.InvertRect(new NRectangleF(ClientRectangle)));

        public event EventHandler MultiSelectionEnded;

        public void BeginInit() => _initCount++;

        public void EndInit()
        {
            if (_initCount > 0) _initCount--;
            if (_initCount == 0) Invalidate();
        }

        public override void SmartRefresh()
        {
            if (_initCount == 0 && !LockRefresh) Invalidate();
        }

        public override void Refresh()
        {
            if (_initCount == 0 && !LockRefresh) base.Refresh();
        }

        /// <summary>Sets the scale; 1 is real size.</summary>
        public void Zoom(float scale)
        {
            if (scale <= 0f || scale == _scale) return;
            _scale = scale;
            OnTransformationsChanged();
            Invalidate();
        }

        public void ZoomIn() => Zoom(_scale * 1.25f);

        public void ZoomOut() => Zoom(_scale / 1.25f);

        /// <summary>Moves the view so that its top left shows the scene point.</summary>
        public void ScrollTo(NPointF origin)
        {
            _origin = origin;
            OnTransformationsChanged();
            Invalidate();
        }

        public NPointF ViewportOrigin => _origin;

        /// <summary>Scrolls so that the node with the id is in the middle of the view.</summary>
        public override void ScrollClientRectangleToNode(Guid uniqueId)
        {
            if (_document?.GetElementFromUniqueId(uniqueId) is not NModel model) throw new ElementNotFoundException(uniqueId);
            var viewport = Viewport.Bounds;
            ScrollTo(new NPointF(model.Center.X - viewport.Width / 2f, model.Center.Y - viewport.Height / 2f));
        }

        /// <summary>Scrolls to the node and selects it.</summary>
        public void ScrollClientAndSelectNode(Guid uniqueId)
        {
            ScrollClientRectangleToNode(uniqueId);
            if (_document?.GetElementFromUniqueId(uniqueId) is INNode node) Selection.SingleSelect(node);
        }

        public event EventHandler TransformationsChanged;

        protected virtual void OnTransformationsChanged() => TransformationsChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>True when every node may be copied.</summary>
        public bool CanCopy(NNodeList nodes) => nodes != null && nodes.Count > 0 && nodes.All(n => n is not NModel m || !m.Protection.Copy);

        public virtual void OnNodeSelected(INNode node) => Invalidate();

        public virtual void OnNodeDeselected(INNode node) => Invalidate();

        /// <summary>Handles the result of a transaction that a tool or batch made.</summary>
        public virtual void ProcessTransactionResult(NTransactionResult result)
        {
            if (result != null && result.Succeeded) Invalidate();
        }

        internal void RaiseMultiSelectionEnded() => MultiSelectionEnded?.Invoke(this, EventArgs.Empty);

        /// <summary>Replaces the tool with the name by another, which takes the name (and, when asked, the old tool's place).</summary>
        public void ReplaceTool(string name, NTool tool, bool keepEnabled = false)
        {
            var tools = Controller.Tools;
            int index = tools.IndexOf(tools.GetToolByName(name));
            tool.Name = name;
            if (index < 0)
            {
                tools.Add(tool);
                return;
            }
            if (keepEnabled) tool.Enabled = tools[index].Enabled;
            tools[index] = tool;
        }

        /// <summary>Moves the nodes so that their top left corners lie on the grid.</summary>
        public void AlignToGrid(NNodeList nodes)
        {
            var cell = Grid.FixedCellSize;
            if (cell.Width <= 0 || cell.Height <= 0) return;
            foreach (var model in nodes.OfType<NModel>())
            {
                var location = model.Location;
                model.Location = new NPointF((float)Math.Round(location.X / cell.Width) * cell.Width, (float)Math.Round(location.Y / cell.Height) * cell.Height);
            }
        }

        /// <summary>The top-most shape under a scene point that the filter accepts, or null.</summary>
        public NModel HitTestShape(NPointF scenePoint, INFilter filter = null)
        {
            if (_document == null) return null;
            foreach (var layer in _document.Layers.Children(null).OfType<NLayer>().Reverse())
                foreach (var model in layer.Children(null).OfType<NModel>().Reverse())
                    if ((filter == null || filter.Filter(model)) && model.HitTest(scenePoint)) return model;
            return null;
        }

        /// <summary>The port nearest to a scene point, within two millimetres, or null.</summary>
        public NPort HitTestPort(NPointF scenePoint)
        {
            if (_document == null) return null;
            return _document.Layers.Descendants(null, -1).OfType<NPort>()
                .Select(p => (port: p, d: Distance(p.Location, scenePoint)))
                .Where(t => t.d <= 2f / Math.Max(_scale, 0.1f))
                .OrderBy(t => t.d)
                .Select(t => t.port)
                .FirstOrDefault();
        }

        /// <summary>The nodes under a device point that the filter accepts, top-most first.</summary>
        public NNodeList HitTestDocument(NPointF devicePoint, INFilter filter)
        {
            var scene = SceneToDevice.InvertPoint(devicePoint);
            var result = new NNodeList();
            if (_document == null) return result;
            var port = HitTestPort(scene);
            if (port != null && (filter == null || filter.Filter(port))) result.Add(port);
            foreach (var node in _document.Layers.Descendants(null, -1).OfType<NModel>().Reverse())
                if ((filter == null || filter.Filter(node)) && node.HitTest(scene)) result.Add(node);
            return result;
        }

        /// <summary>The top-most node under a device point that the filter accepts, or null.</summary>
        public INNode LastActiveDocumentContentHit(NPointF devicePoint, int depth, INFilter filter) => HitTestDocument(devicePoint, filter).FirstOrDefault();

        /// <summary>The library's own context menu for an element; the stand-in has none, so the caller builds one.</summary>
        public ContextMenuStrip BuildContextMenu(INElement element) => null;

        private static float Distance(NPointF a, NPointF b) => (float)Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.Clear(WindowBackColor);
            if (_document == null) return;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            var state = g.Save();
            var m = SceneToDevice;
            using (var matrix = m.ToMatrix()) g.MultiplyTransform(matrix);
            var context = new NPaintContext(g, m);
            _document.PaintBackground(context);
            if (Grid.Visible) PaintGrid(g);
            _document.PaintContent(context);
            using (var pen = new Pen(Color.DodgerBlue, 0.3f) { DashStyle = DashStyle.Dash })
                foreach (var model in Selection.Nodes.OfType<NModel>())
                {
                    var b = model.Bounds;
                    g.DrawRectangle(pen, b.X - 0.5f, b.Y - 0.5f, b.Width + 1f, b.Height + 1f);
                }
            foreach (var tool in Controller.Tools.Where(t => t.IsActive)) tool.PaintPreview(context);
            g.Restore(state);
        }

        private void PaintGrid(Graphics g)
        {
            var cell = Grid.FixedCellSize;
            var bounds = _document.Bounds;
            if (cell.Width * _scale < 1f || cell.Height * _scale < 1f) return;
            using var pen = new Pen(Color.FromArgb(40, Color.Gray), 0.05f);
            for (float x = bounds.X; x <= bounds.Right; x += cell.Width) g.DrawLine(pen, x, bounds.Y, x, bounds.Bottom);
            for (float y = bounds.Y; y <= bounds.Bottom; y += cell.Height) g.DrawLine(pen, bounds.X, y, bounds.Right, y);
        }

        private void UpdateMouseInfo(MouseEventArgs e)
        {
            Controller.MouseInfo.DevicePoint = new NPointF(e.X, e.Y);
            Controller.MouseInfo.ScenePoint = SceneToDevice.InvertPoint(new NPointF(e.X, e.Y));
            Controller.MouseInfo.Button = e.Button;
        }

        private NModel _hover;
        private readonly ToolTip _toolTip = new ToolTip { ShowAlways = true };
        private bool _pressed;
        private Action _afterMouseUp;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _pressed = true;
            Focus();
            UpdateMouseInfo(e);
            Controller.MouseDownPoint = e.Location;
            var hit = HitTestShape(Controller.MouseInfo.ScenePoint);
            if (hit is NShape shape) shape.OnMouseDown(new NMouseEventArgs(this, hit, e, Controller.MouseInfo.ScenePoint));
            if (hit != null) _document?.EventSinkService.OnMouseDown(hit, this, e);
            Controller.Dispatch(t => t.ProcessMouseDown(e));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            UpdateMouseInfo(e);
            var hit = HitTestShape(Controller.MouseInfo.ScenePoint);
            if (hit != _hover)
            {
                if (_hover != null)
                {
                    (_hover as NShape)?.OnMouseLeave(new NViewEventArgs(this));
                    _document?.EventSinkService.OnMouseLeave(_hover, this);
                }
                _hover = hit;
                if (hit != null)
                {
                    (hit as NShape)?.OnMouseEnter(new NViewEventArgs(this));
                    _document?.EventSinkService.OnMouseEnter(hit, this);
                }
                var interactivity = hit?.ComposeStyle().InteractivityStyle;
                Cursor = interactivity?.Cursor.ToCursor() ?? Cursors.Default;
                _toolTip.SetToolTip(this, interactivity?.Tooltip);
            }
            if (hit != null) _document?.EventSinkService.OnMouseMove(hit, this, e);
            Controller.Dispatch(t => t.ProcessMouseMove(e));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // The button is up: the mouse goes free before the tools act, so a menu or dialog that a tool shows gets it.
            Capture = false;
            UpdateMouseInfo(e);
            var hit = HitTestShape(Controller.MouseInfo.ScenePoint);
            if (hit is NShape shape) shape.OnMouseUp(new NMouseEventArgs(this, hit, e, Controller.MouseInfo.ScenePoint));
            if (hit != null) _document?.EventSinkService.OnMouseUp(hit, this, e);
            Controller.Dispatch(t => t.ProcessMouseUp(e));
            _pressed = false;
            var afterMouseUp = _afterMouseUp;
            _afterMouseUp = null;
            afterMouseUp?.Invoke();
        }

        /// <summary>Runs the action after the mouse button is released: the tools see a click after its mouse up, as in Windows, also where the click comes first (Mono).</summary>
        private void AfterMouseUp(Action action)
        {
            if (_pressed) _afterMouseUp += action;
            else action();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            AfterMouseUp(() => Controller.Dispatch(t => t.ProcessClick(e)));
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            AfterMouseUp(() => DoubleClickShape(e));
        }

        private void DoubleClickShape(EventArgs e)
        {
            var hit = HitTestShape(Controller.MouseInfo.ScenePoint);
            (hit as NShape)?.OnDoubleClick(new NViewEventArgs(this));
            if (!Controller.Dispatch(t => t.ProcessDoubleClick(e)) && hit is NShape { Protection.InplaceEdit: false } shape && shape.Labels?.DefaultLabel is { } label)
                StartInplaceEdit(label);
        }

        /// <summary>Shows the label's edit box over the label.</summary>
        private void StartInplaceEdit(NLabel label)
        {
            var control = label.CreateInplaceEditControl(Controller.MouseInfo.DevicePoint);
            if (control is NInplaceEditTextBox box) box.Transform(SceneToDevice);
            Controls.Add(control);
            control.Focus();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if ((ModifierKeys & Keys.Control) != 0) Zoom(e.Delta > 0 ? _scale * 1.1f : _scale / 1.1f);
            else ScrollTo(new NPointF(_origin.X, _origin.Y - e.Delta / 120f * 10f / _scale));
        }

        protected override bool IsInputKey(Keys keyData) => Controller.Tools.Any(t => t.Enabled && t.IsInputKey(keyData)) || base.IsInputKey(keyData);

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled) e.Handled = Controller.Dispatch(t => t.ProcessKeyDown(e));
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            Controller.Dispatch(t => t.ProcessKeyUp(e));
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            Controller.Dispatch(t => t.ProcessDragEnter(e));
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            var client = PointToClient(new Point(e.X, e.Y));
            Controller.MouseInfo.DevicePoint = new NPointF(client.X, client.Y);
            Controller.MouseInfo.ScenePoint = SceneToDevice.InvertPoint(Controller.MouseInfo.DevicePoint);
            Controller.Dispatch(t => t.ProcessDragOver(e));
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            Controller.Dispatch(t => t.ProcessDragDrop(e));
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            Controller.Dispatch(t => t.ProcessDragLeave(e));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _document?.DetachView(this);
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

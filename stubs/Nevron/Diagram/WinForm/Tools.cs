// Stand-in for the diagram library's view tools (Nevron.Diagram.WinForm): select, move, connect, create text, pan, drag and drop, keyboard and context menu.
using System.Drawing;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram.WinForm
{
    /// <summary>
    /// Imitates the diagram view's tools: each is offered mouse, key and drag-and-drop input
    /// through its Process methods and returns true when it took that input, while the base methods
    /// take none. Activate marks a tool active and makes it the controller's active tool.
    /// Deactivate clears both, the second only while the controller still holds this tool, and
    /// repaints the view. Switching Enabled off deactivates an active tool. Drag tools copy the
    /// controller's mouse info into StartMouseInfo on a press, and later moves and the release act
    /// only while IsActive or a flag set on that press holds.
    /// </summary>
    public enum MouseEvent { None, MouseDown, MouseUp, MouseMove, Click, DoubleClick }

    public enum MoveToolMode { Default, Move, Duplicate }

    /// <summary>Base of the tools: each gets the view's input while enabled and says whether it took it.</summary>
    public abstract class NTool
    {
        private bool _enabled;

        protected NTool() : this(true) { }

        /// <summary>Sets whether the tool starts enabled, without calling the Enabled setter.</summary>
        protected NTool(bool enabled)
        {
            _enabled = enabled;
        }

        public string Name { get; set; }

        public virtual bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                if (!value && IsActive) Deactivate();
            }
        }

        public bool IsActive { get; private set; }

        public NDrawingView View { get; internal set; }

        public NDrawingDocument Document => View?.Document;

        public NController Controller => View?.Controller;

        public virtual void Activate()
        {
            IsActive = true;
            if (Controller != null) Controller.ActiveTool = this;
        }

        public virtual void Deactivate()
        {
            IsActive = false;
            if (Controller?.ActiveTool == this) Controller.ActiveTool = null;
            View?.Invalidate();
        }

        public void Enable() => Enabled = true;

        public void Disable() => Enabled = false;

        /// <summary>Stops what the tool is doing without finishing it.</summary>
        public virtual void Abort() => Deactivate();

        public virtual bool ProcessMouseDown(MouseEventArgs e) => false;

        public virtual bool ProcessMouseMove(MouseEventArgs e) => false;

        public virtual bool ProcessMouseUp(MouseEventArgs e) => false;

        public virtual bool ProcessClick(EventArgs e) => false;

        public virtual bool ProcessDoubleClick(EventArgs e) => false;

        public virtual bool ProcessKeyDown(KeyEventArgs e) => false;

        public virtual bool ProcessKeyUp(KeyEventArgs e) => false;

        public virtual bool ProcessDragEnter(DragEventArgs e) => false;

        public virtual bool ProcessDragOver(DragEventArgs e) => false;

        public virtual bool ProcessDragDrop(DragEventArgs e) => false;

        public virtual bool ProcessDragLeave(EventArgs e) => false;

        public virtual bool IsInputKey(Keys keyData) => false;

        /// <summary>Paints what the tool shows while it is active.</summary>
        internal virtual void PaintPreview(NPaintContext context)
        {
        }
    }

    /// <summary>A tool that works from where the mouse was pressed.</summary>
    public abstract class NDragTool : NTool
    {
        protected NDragTool() { }

        protected NDragTool(bool enabled) : base(enabled) { }

        public NMouseInfo StartMouseInfo { get; } = new NMouseInfo();

        protected void RecordStart()
        {
            StartMouseInfo.DevicePoint = Controller.MouseInfo.DevicePoint;
            StartMouseInfo.ScenePoint = Controller.MouseInfo.ScenePoint;
            StartMouseInfo.Button = Controller.MouseInfo.Button;
        }
    }

    /// <summary>Selects the shape clicked (with the right button too, so that its menu acts on it), or the shapes in a region dragged with the left button; either selection ends with the view's MultiSelectionEnded.</summary>
    public class NSelectorTool : NDragTool
    {
        private bool _region;

        public NSelectorTool()
        {
            Name = NDWFR.ToolSelector;
        }

        public override bool ProcessMouseDown(MouseEventArgs e)
        {
            if (e.Button is not (MouseButtons.Left or MouseButtons.Right) || View.Document == null) return false;
            RecordStart();
            var hit = View.HitTestShape(Controller.MouseInfo.ScenePoint);
            if (hit != null)
            {
                if (View.Selection.Contains(hit)) return false;
                ClickSelect();
                View.RaiseMultiSelectionEnded();
                return false;
            }
            if (e.Button != MouseButtons.Left) return false;
            _region = true;
            Activate();
            return true;
        }

        public override bool ProcessMouseMove(MouseEventArgs e)
        {
            if (!_region) return false;
            View.Invalidate();
            return true;
        }

        public override bool ProcessMouseUp(MouseEventArgs e)
        {
            if (!_region) return false;
            _region = false;
            RegionSelect();
            Deactivate();
            return true;
        }

        public override bool ProcessDoubleClick(EventArgs e)
        {
            DrillDownSelect();
            return false;
        }

        /// <summary>Selects the shape under the mouse (with Shift or Control it is added).</summary>
        protected virtual void ClickSelect()
        {
            var hit = View.HitTestShape(Controller.MouseInfo.ScenePoint);
            if (hit == null)
            {
                View.Selection.DeselectAll();
                return;
            }
            if ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) != 0) View.Selection.MultiSelect(new NNodeList(new INNode[] { hit }));
            else View.Selection.SingleSelect(hit);
        }

        /// <summary>Selects the shapes inside the dragged region.</summary>
        protected virtual void RegionSelect()
        {
            var region = Region();
            var nodes = new NNodeList(View.Document.ActiveLayer.Children(null).OfType<NModel>().Where(m => region.Contains(m.Bounds)));
            if (nodes.Count == 0) View.Selection.DeselectAll();
            else View.Selection.SingleSelect(nodes);
            View.RaiseMultiSelectionEnded();
        }

        /// <summary>Selects the shape under the mouse again, one level down.</summary>
        protected virtual void DrillDownSelect() => ClickSelect();

        private NRectangleF Region()
        {
            var a = StartMouseInfo.ScenePoint;
            var b = Controller.MouseInfo.ScenePoint;
            return NRectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }

        internal override void PaintPreview(NPaintContext context)
        {
            if (!_region) return;
            var r = Region();
            using var pen = new Pen(Color.DodgerBlue, 0.2f) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
            context.Graphics.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
        }
    }

    /// <summary>Moves the selected shapes with the mouse.</summary>
    public class NMoveTool : NDragTool
    {
        private NPointF _last;

        public NMoveTool()
        {
            Name = NDWFR.ToolMove;
        }

        public MoveToolMode Mode { get; set; }

        public bool AllowDuplication { get; set; } = true;

        public override bool ProcessMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || View.Document == null) return false;
            var hit = View.HitTestShape(Controller.MouseInfo.ScenePoint);
            if (hit == null || !View.Selection.Contains(hit) || hit is NRoutableConnector) return false;
            RecordStart();
            _last = StartMouseInfo.ScenePoint;
            Activate();
            StartMove();
            return true;
        }

        public override bool ProcessMouseMove(MouseEventArgs e)
        {
            if (!IsActive)
            {
                var hit = View.Document == null ? null : View.HitTestShape(Controller.MouseInfo.ScenePoint);
                if (hit != null && View.Selection.Contains(hit)) RequestReadyToActivateCursor(Cursors.SizeAll);
                return false;
            }
            Move();
            return true;
        }

        public override bool ProcessMouseUp(MouseEventArgs e)
        {
            if (!IsActive) return false;
            EndMove(true);
            Deactivate();
            return true;
        }

        protected virtual void StartMove()
        {
        }

        /// <summary>Moves the selection by what the mouse moved since the last call.</summary>
        protected virtual void Move()
        {
            var p = Controller.MouseInfo.ScenePoint;
            float dx = p.X - _last.X, dy = p.Y - _last.Y;
            if (dx == 0f && dy == 0f) return;
            foreach (var model in View.Selection.Nodes.OfType<NModel>().Where(m => !m.Protection.MoveX || !m.Protection.MoveY))
                model.Translate(model.Protection.MoveX ? 0f : dx, model.Protection.MoveY ? 0f : dy);
            _last = p;
        }

        /// <summary>Finishes the move; the selection is aligned to the grid when snapping is on.</summary>
        protected virtual void EndMove(bool commit)
        {
            if (commit && View.SnapManager.SnapTo.Grid) View.AlignToGrid(new NNodeList(View.Selection.Nodes.OfType<NShape>().Where(s => s is not NRoutableConnector)));
            View.Invalidate();
        }

        protected virtual void RequestReadyToActivateCursor(Cursor cursor)
        {
            View.Cursor = cursor;
        }
    }

    /// <summary>Draws a connector from a port to a port.</summary>
    public class NCreateConnectorTool : NDragTool
    {
        private NPort _fromPort;
        private NPort _toPort;

        public NCreateConnectorTool() : base(false)
        {
            Name = NDWFR.ToolCreateConnector;
        }

        public bool SelectNewElement { get; set; } = true;

        public Keys AbortKey { get; set; } = Keys.Escape;

        /// <summary>The connector shown while drawing.</summary>
        public INDiagramElement Preview { get; private set; }

        public override bool ProcessMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || View.Document == null) return false;
            if (IsActive) return true;
            var port = View.HitTestPort(Controller.MouseInfo.ScenePoint);
            if (port == null || !ValidateFromPort(port)) return false;
            RecordStart();
            _fromPort = port;
            _toPort = null;
            Activate();
            Preview = CreateElement(true);
            UpdatePreview();
            HighlightPorts(_fromPort, null);
            return true;
        }

        public override bool ProcessMouseMove(MouseEventArgs e)
        {
            if (!IsActive) return false;
            var port = View.HitTestPort(Controller.MouseInfo.ScenePoint);
            _toPort = port != null && port != _fromPort && ValidateToPort(port) ? port : null;
            HighlightPorts(_fromPort, _toPort);
            UpdatePreview();
            View.Invalidate();
            return true;
        }

        public override bool ProcessMouseUp(MouseEventArgs e)
        {
            if (!IsActive || e.Button != MouseButtons.Left) return false;
            var port = View.HitTestPort(Controller.MouseInfo.ScenePoint);
            if (port == null || port == _fromPort || !ValidateToPort(port))
            {
                if (port != null && port != _fromPort) Abort();
                return true;
            }
            _toPort = port;
            HighlightPorts(_fromPort, _toPort);
            if (CreateElement(false) is NRoutableConnector connector)
            {
                if (connector.ParentNode == null) Document.ActiveLayer.AddChild(connector);
                if (connector.StartPlug?.InwardPort == null) connector.StartPlug?.Connect(_fromPort);
                if (connector.EndPlug?.InwardPort == null) connector.EndPlug?.Connect(_toPort);
                if (SelectNewElement) View.Selection.SingleSelect(connector);
            }
            Finish();
            return true;
        }

        public override bool ProcessKeyDown(KeyEventArgs e)
        {
            if (!IsActive || e.KeyCode != AbortKey) return false;
            Abort();
            return true;
        }

        public override void Abort()
        {
            Finish();
        }

        private void Finish()
        {
            Preview = null;
            _fromPort = null;
            _toPort = null;
            HighlightPorts(null, null);
            Deactivate();
        }

        private void UpdatePreview()
        {
            if (Preview is not NPolyPathShape preview || _fromPort == null) return;
            var end = _toPort?.Location ?? Controller.MouseInfo.ScenePoint;
            var points = preview.Points;
            if (points.Length < 2) preview.Points = new[] { _fromPort.Location, end };
            else
            {
                points[0] = _fromPort.Location;
                points[points.Length - 1] = end;
                preview.Points = points;
            }
        }

        /// <summary>Marks the ports the connector would join.</summary>
        protected virtual void HighlightPorts(NPort port1, NPort port2)
        {
            View?.Invalidate();
        }

        /// <summary>The shape of the port the connector starts from, or null.</summary>
        protected NShape GetFromShape() => _fromPort?.Shape;

        /// <summary>The shape of the port the connector goes to, or null while it is over none.</summary>
        protected NShape GetToShape() => _toPort?.Shape;

        protected virtual bool ValidateFromPort(NPort port) => port != null;

        protected virtual bool ValidateToPort(NPort port) => port != null;

        /// <summary>Creates the connector, as a preview or for real.</summary>
        protected virtual INDiagramElement CreateElement(bool preview)
        {
            var start = _fromPort?.Location ?? Controller.MouseInfo.ScenePoint;
            var end = _toPort?.Location ?? Controller.MouseInfo.ScenePoint;
            return new NRoutableConnector(RoutableConnectorType.Orthogonal, new[] { start, end });
        }

        internal override void PaintPreview(NPaintContext context)
        {
            (Preview as NModel)?.Paint(context);
        }
    }

    /// <summary>Creates a text where the mouse is released.</summary>
    public class NCreateTextTool : NDragTool
    {
        private bool _pressed;

        public NCreateTextTool() : base(false)
        {
            Name = NDWFR.ToolCreateText;
        }

        public override bool ProcessMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || View.Document == null) return false;
            RecordStart();
            _pressed = true;
            Activate();
            return true;
        }

        /// <summary>Creates the text where the mouse was pressed, even when the tool was switched off since.</summary>
        public override bool ProcessMouseUp(MouseEventArgs e)
        {
            if (!_pressed) return false;
            _pressed = false;
            if (CreateElement(false) is NModel model)
            {
                if (model.ParentNode == null) Document.ActiveLayer.AddChild(model);
                View.Selection.SingleSelect(model);
            }
            Deactivate();
            return true;
        }

        protected virtual INDiagramElement CreateElement(bool preview)
        {
            var p = StartMouseInfo.ScenePoint;
            return new NTextShape("Text", new NRectangleF(p.X, p.Y, 30f, 8f));
        }
    }

    /// <summary>Base of the tools that drag something over the drawing.</summary>
    public class NDrawingDragTool : NDragTool
    {
        public NDrawingDragTool() : base(false) { }

        public override bool ProcessMouseDown(MouseEventArgs e)
        {
            RecordStart();
            return false;
        }
    }

    /// <summary>Scrolls the view while the mouse is dragged.</summary>
    public class NPanTool : NDragTool
    {
        private Point _last;

        public NPanTool() : base(false)
        {
            Name = NDWFR.ToolPan;
        }

        public MouseEvent StartMouseEvent { get; set; } = MouseEvent.MouseDown;

        public MouseEvent EndMouseEvent { get; set; } = MouseEvent.MouseUp;

        /// <summary>Pans from where the mouse was pressed, also when the view starts the tool itself on a later move.</summary>
        public override void Activate()
        {
            _last = Controller?.MouseDownPoint ?? _last;
            base.Activate();
        }

        public override bool ProcessMouseDown(MouseEventArgs e)
        {
            if (StartMouseEvent != MouseEvent.MouseDown) return false;
            RecordStart();
            _last = e.Location;
            Activate();
            return true;
        }

        public override bool ProcessMouseMove(MouseEventArgs e)
        {
            if (!IsActive) return false;
            var m = View.SceneToDevice;
            var origin = View.ViewportOrigin;
            View.ScrollTo(new NPointF(origin.X - (e.X - _last.X) / m.M11, origin.Y - (e.Y - _last.Y) / m.M22));
            _last = e.Location;
            return true;
        }

        public override bool ProcessMouseUp(MouseEventArgs e)
        {
            if (!IsActive || EndMouseEvent != MouseEvent.MouseUp) return false;
            Deactivate();
            return true;
        }
    }

    /// <summary>A tool that takes drag and drop from outside the view.</summary>
    public class NDrawingDragDropTool : NDragTool
    {
        /// <summary>Ends the drag: the view is repainted.</summary>
        public virtual void EndMove(bool commit) => View?.Invalidate();
    }

    /// <summary>Drops library masters onto the drawing.</summary>
    public class NDragDropTargetTool : NDrawingDragDropTool
    {
        public NDragDropTargetTool()
        {
            Name = NDWFR.ToolDragDropTarget;
        }

        public override bool ProcessDragEnter(DragEventArgs e)
        {
            var data = e.Data.GetData(NLibraryDataObject.Format) as NLibraryDataObject;
            e.Effect = data != null ? DragDropEffects.Copy : DragDropEffects.None;
            if (data == null) return false;
            var models = data.Master.Children(null).OfType<NModel>().Select(m => m.Bounds).ToList();
            View.PreviewManager.Preview.StartBounds = models.Count == 0 ? NRectangleF.Empty : models.Aggregate(NRectangleF.Union);
            return ProcessDragOver(e);
        }

        /// <summary>Moves the preview box so that its centre follows the mouse.</summary>
        public override bool ProcessDragOver(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(NLibraryDataObject.Format)) return false;
            e.Effect = DragDropEffects.Copy;
            var start = View.PreviewManager.Preview.StartBounds;
            var p = View.SceneToDevice.InvertPoint(new NPointF(View.PointToClient(new Point(e.X, e.Y))));
            View.PreviewManager.Preview.CurrentBounds = new NRectangleF(p.X - start.Width / 2f, p.Y - start.Height / 2f, start.Width, start.Height);
            return true;
        }

        /// <summary>Puts copies of the dragged master's elements at the drop point.</summary>
        public override bool ProcessDragDrop(DragEventArgs e)
        {
            if (e.Data.GetData(NLibraryDataObject.Format) is not NLibraryDataObject data || Document == null) return false;
            var preview = View.PreviewManager.Preview;
            float dx = preview.CurrentBounds.X - preview.StartBounds.X, dy = preview.CurrentBounds.Y - preview.StartBounds.Y;
            var nodes = new NNodeList();
            foreach (var model in data.Master.Children(null).OfType<NModel>())
            {
                var copy = (NModel)((NDiagramElement)model.Clone()).CloneWithNewUniqueId(new System.Collections.Hashtable());
                Document.ActiveLayer.AddChild(copy);
                copy.Translate(dx, dy);
                nodes.Add(copy);
            }
            View.Selection.SingleSelect(nodes);
            EndMove(true);
            return true;
        }
    }

    /// <summary>Moves the selection with the arrow keys and deletes it with the Delete key.</summary>
    public class NKeyboardTool : NTool
    {
        public NKeyboardTool()
        {
            Name = NDWFR.ToolKeyboard;
        }

        public override bool IsInputKey(Keys keyData) => keyData is Keys.Left or Keys.Right or Keys.Up or Keys.Down;

        public override bool ProcessKeyDown(KeyEventArgs e)
        {
            if (View.Selection.NodesCount != 0 && e.KeyCode == Keys.Delete && e.Modifiers == Keys.None)
            {
                var batch = new Batches.NBatchDelete(Document, new NNodeList(View.Selection.Nodes));
                if (batch.CanDelete()) View.ProcessTransactionResult(batch.Delete());
                return true;
            }
            if (View.Selection.NodesCount == 0 || !IsInputKey(e.KeyCode)) return false;
            switch (e.KeyCode)
            {
                case Keys.Left: NudgeOrResizeLeft(); break;
                case Keys.Right: NudgeOrResizeRight(); break;
                case Keys.Up: NudgeOrResizeTop(); break;
                case Keys.Down: NudgeOrResizeBottom(); break;
            }
            return true;
        }

        private void Nudge(float dx, float dy)
        {
            var step = View.Grid.FixedCellSize;
            foreach (var model in View.Selection.Nodes.OfType<NModel>().Where(m => m is not NRoutableConnector))
                model.Translate(dx * step.Width, dy * step.Height);
        }

        protected virtual void NudgeOrResizeLeft() => Nudge(-1f, 0f);

        protected virtual void NudgeOrResizeRight() => Nudge(1f, 0f);

        protected virtual void NudgeOrResizeTop() => Nudge(0f, -1f);

        protected virtual void NudgeOrResizeBottom() => Nudge(0f, 1f);
    }

    /// <summary>Shows a context menu for the element under the mouse on a right click.</summary>
    public class NContextMenuTool : NTool
    {
        public NContextMenuTool()
        {
            Name = NDWFR.ToolContextMenu;
        }

        public override bool ProcessMouseUp(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return false;
            // The view lets the mouse go first, as it does once a button is up: a menu shown while the view holds it gets no click.
            View.Capture = false;
            ShowContextMenu();
            return true;
        }

        /// <summary>The element the menu is for: the element itself or its nearest element parent.</summary>
        protected virtual INElement DetermineContextMenuElement(INElement element)
        {
            INNode node = element;
            while (node != null && node is not NShape) node = node.ParentNode;
            return node as INElement ?? element;
        }

        protected virtual void ShowContextMenu()
        {
            var element = DetermineContextMenuElement(View.LastActiveDocumentContentHit(Controller.MouseInfo.DevicePoint, -1, null) as INElement);
            View.BuildContextMenu(element)?.Show(View, Control.MousePosition);
        }
    }
}

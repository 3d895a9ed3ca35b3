// Stand-in for the diagram library's models, primitives and shapes (Nevron.Diagram), drawn plainly with System.Drawing.
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram
{
    public enum RouteObstacleType { None, Avoid, Box, RectangleObstacle }

    public enum ResizeInAggregate { Scale, OutsideAggregate, RepositionOnly }

    /// <summary>An element with bounds in scene coordinates that can paint itself.</summary>
    [Serializable]
    public abstract class NModel : NDiagramElementContainer
    {
        private NRectangleF _bounds;

        public virtual NRectangleF Bounds
        {
            get => _bounds;
            set
            {
                if (_bounds == value) return;
                var old = _bounds;
                var sink = Document?.EventSinkService;
                if (sink != null && !sink.OnBoundsChanging(this, value)) return;
                _bounds = value;
                OnBoundsChanged(old, value);
                sink?.OnBoundsChanged(this);
            }
        }

        public NPointF Location
        {
            get => Bounds.Location;
            set => Bounds = new NRectangleF(value, Bounds.Size);
        }

        public float Width => Bounds.Width;

        public float Height => Bounds.Height;

        public NPointF Center
        {
            get => Bounds.Center;
            set => Location = new NPointF(value.X - Bounds.Width / 2f, value.Y - Bounds.Height / 2f);
        }

        /// <summary>The bounds of the model itself (the same as the bounds, in scene coordinates).</summary>
        public NRectangleF ModelBounds => Bounds;

        /// <summary>The transformation of the model to the scene; models are kept in scene coordinates, so this is the identity.</summary>
        public NMatrix2DF WorldTransform => new NMatrix2DF();

        /// <summary>Transforms the model's bounds by the matrix.</summary>
        public void FastTransform(NMatrix2DF matrix)
        {
            if (matrix != null) Bounds = matrix.TransformBounds(Bounds);
        }

        public void FastTranslate(float dx, float dy) => Translate(dx, dy);

        public ResizeInAggregate ResizeInAggregate { get; set; }

        public bool Visible { get; set; } = true;

        public NAbilities Protection { get; set; }

        public NInteractionStyle InteractionStyle { get; set; }

        /// <summary>Sets the bounds without events or moving what the model holds.</summary>
        protected void SetBoundsCore(NRectangleF bounds) => _bounds = bounds;

        /// <summary>Called after the bounds changed; shapes move what they hold along.</summary>
        protected virtual void OnBoundsChanged(NRectangleF oldBounds, NRectangleF newBounds)
        {
        }

        public void Translate(float dx, float dy) => Bounds = new NRectangleF(Bounds.X + dx, Bounds.Y + dy, Bounds.Width, Bounds.Height);

        /// <summary>True when the scene point lies on the model.</summary>
        public virtual bool HitTest(NPointF point) => Visible && RectangleInflated(Bounds, 1f).Contains(point);

        /// <summary>Paints the model.</summary>
        public virtual void Paint(NPaintContext context)
        {
        }

        internal static NRectangleF RectangleInflated(NRectangleF rect, float d)
        {
            rect.Inflate(d, d);
            return rect;
        }
    }

    /// <summary>A primitive: a path or a text inside a shape.</summary>
    [Serializable]
    public abstract class NPrimitiveModel : NModel
    {
        private string _name;

        /// <summary>The primitive's name; one not named yet is named after its type, without the library's N (a text primitive is "TextPrimitive").</summary>
        public override string Name
        {
            get => _name ??= GetType().Name.StartsWith("N") ? GetType().Name.Substring(1) : GetType().Name;
            set => _name = value;
        }

        /// <summary>Where the figure starts; a box starts at its top left corner.</summary>
        public virtual NPointF StartPoint
        {
            get => Bounds.Location;
            set => Location = value;
        }

        /// <summary>Where the figure ends; a box ends at its bottom right corner.</summary>
        public virtual NPointF EndPoint
        {
            get => Bounds.RightBottom;
            set => SetBoundsCore(NRectangleF.FromLTRB(Bounds.X, Bounds.Y, value.X, value.Y));
        }

        /// <summary>Moves and scales the primitive from one frame to another.</summary>
        internal virtual void Map(NRectangleF from, NRectangleF to)
        {
            SetBoundsCore(MapRect(Bounds, from, to));
        }

        internal static NPointF MapPoint(NPointF p, NRectangleF from, NRectangleF to)
        {
            float sx = from.Width == 0f ? 1f : to.Width / from.Width;
            float sy = from.Height == 0f ? 1f : to.Height / from.Height;
            return new NPointF(to.X + (p.X - from.X) * sx, to.Y + (p.Y - from.Y) * sy);
        }

        internal static NRectangleF MapRect(NRectangleF r, NRectangleF from, NRectangleF to)
        {
            var a = MapPoint(r.Location, from, to);
            var b = MapPoint(new NPointF(r.Right, r.Bottom), from, to);
            return NRectangleF.FromLTRB(a.X, a.Y, b.X, b.Y);
        }
    }

    /// <summary>A primitive drawn as a path: filled with its fill style and stroked with its stroke style.</summary>
    [Serializable]
    public abstract class NPathPrimitive : NPrimitiveModel
    {
        /// <summary>The path in scene coordinates.</summary>
        public abstract GraphicsPath CreatePath();

        protected virtual bool IsClosed => true;

        public override void Paint(NPaintContext context)
        {
            if (!Visible) return;
            var style = ComposeStyle();
            using var path = CreatePath();
            var g = context.Graphics;
            if (IsClosed && style.FillStyle != null)
                using (var brush = style.FillStyle.CreateBrush(Bounds)) g.FillPath(brush, path);
            var stroke = style.StrokeStyle ?? new NStrokeStyle();
            using var pen = stroke.CreatePen();
            g.DrawPath(pen, path);
        }
    }

    /// <summary>A rectangle.</summary>
    [Serializable]
    public class NRectanglePath : NPathPrimitive
    {
        public NRectanglePath(NRectangleF rect)
        {
            SetBoundsCore(rect);
        }

        public NRectanglePath(NPointF location, NSizeF size) : this(new NRectangleF(location, size)) { }

        public NRectanglePath(float x, float y, float width, float height) : this(new NRectangleF(x, y, width, height)) { }

        public override GraphicsPath CreatePath()
        {
            var path = new GraphicsPath();
            path.AddRectangle(Bounds.ToRectangleF());
            return path;
        }
    }

    /// <summary>An ellipse.</summary>
    [Serializable]
    public class NEllipsePath : NPathPrimitive
    {
        public NEllipsePath(NRectangleF rect)
        {
            SetBoundsCore(rect);
        }

        /// <summary>An ellipse of the given size around a centre.</summary>
        public NEllipsePath(NPointF center, NSizeF size) : this(new NRectangleF(center.X - size.Width / 2, center.Y - size.Height / 2, size.Width, size.Height)) { }

        public NEllipsePath(float x, float y, float width, float height) : this(new NRectangleF(x, y, width, height)) { }

        public override GraphicsPath CreatePath()
        {
            var path = new GraphicsPath();
            path.AddEllipse(Bounds.ToRectangleF());
            return path;
        }
    }

    /// <summary>A line between two points.</summary>
    [Serializable]
    public class NLinePath : NPathPrimitive
    {
        private NPointF _start;
        private NPointF _end;

        public NLinePath(NPointF start, NPointF end)
        {
            SetPoints(start, end);
        }

        public NLinePath(float x1, float y1, float x2, float y2) : this(new NPointF(x1, y1), new NPointF(x2, y2)) { }

        public NLinePath() : this(NPointF.Empty, NPointF.Empty) { }

        public override NPointF StartPoint
        {
            get => _start;
            set => SetPoints(value, _end);
        }

        public override NPointF EndPoint
        {
            get => _end;
            set => SetPoints(_start, value);
        }

        protected override void OnBoundsChanged(NRectangleF oldBounds, NRectangleF newBounds) => SetPoints(MapPoint(_start, oldBounds, newBounds), MapPoint(_end, oldBounds, newBounds));

        protected override bool IsClosed => false;

        private void SetPoints(NPointF start, NPointF end)
        {
            _start = start;
            _end = end;
            SetBoundsCore(NRectangleF.FromPoints(new[] { start, end }));
        }

        internal override void Map(NRectangleF from, NRectangleF to) => SetPoints(MapPoint(_start, from, to), MapPoint(_end, from, to));

        public override GraphicsPath CreatePath()
        {
            var path = new GraphicsPath();
            path.AddLine(_start.ToPointF(), _end.ToPointF());
            return path;
        }
    }

    /// <summary>A closed polygon.</summary>
    [Serializable]
    public class NPolygonPath : NPathPrimitive
    {
        private NPointF[] _points;

        public NPolygonPath(NPointF[] points)
        {
            Points = points;
        }

        public NPointF[] Points
        {
            get => _points;
            set
            {
                _points = value ?? new NPointF[0];
                SetBoundsCore(NRectangleF.FromPoints(_points));
            }
        }

        internal override void Map(NRectangleF from, NRectangleF to) => Points = _points.Select(p => MapPoint(p, from, to)).ToArray();

        protected override void OnBoundsChanged(NRectangleF oldBounds, NRectangleF newBounds) => Map(oldBounds, newBounds);

        public override GraphicsPath CreatePath()
        {
            var path = new GraphicsPath();
            if (_points.Length > 1) path.AddPolygon(_points.Select(p => p.ToPointF()).ToArray());
            return path;
        }
    }

    public enum PathType { Open, Closed, ClosedFigure }

    /// <summary>A path given by the caller: points with System.Drawing path point types.</summary>
    [Serializable]
    public class NCustomPath : NPathPrimitive
    {
        private NPointF[] _points;
        private byte[] _pointTypes;

        public NCustomPath(GraphicsPath path, PathType type) : this(path.PathPoints.Select(p => new NPointF(p)).ToArray(), path.PathTypes, type) { }

        public NCustomPath(NPointF[] points, byte[] pointTypes, PathType type)
        {
            Type = type;
            _points = points ?? new NPointF[0];
            _pointTypes = pointTypes ?? new byte[_points.Length];
            SetBoundsCore(NRectangleF.FromPoints(_points));
        }

        public PathType Type { get; }

        public NPointF[] Points => (NPointF[])_points.Clone();

        public byte[] PointTypes => (byte[])_pointTypes.Clone();

        protected override bool IsClosed => Type != PathType.Open;

        internal override void Map(NRectangleF from, NRectangleF to)
        {
            _points = _points.Select(p => MapPoint(p, from, to)).ToArray();
            SetBoundsCore(NRectangleF.FromPoints(_points));
        }

        protected override void OnBoundsChanged(NRectangleF oldBounds, NRectangleF newBounds) => Map(oldBounds, newBounds);

        public override GraphicsPath CreatePath() => _points.Length == 0 ? new GraphicsPath() : new GraphicsPath(_points.Select(p => p.ToPointF()).ToArray(), _pointTypes);
    }

    /// <summary>A text laid into a box.</summary>
    [Serializable]
    public class NTextPrimitive : NPrimitiveModel
    {
        private string _text;

        public NTextPrimitive() : this(string.Empty, NRectangleF.Empty) { }

        public NTextPrimitive(string text, NRectangleF rect)
        {
            _text = text;
            SetBoundsCore(rect);
        }

        public NTextPrimitive(string text, float x, float y, float width, float height) : this(text, new NRectangleF(x, y, width, height)) { }

        public virtual string Text
        {
            get => _text;
            set => _text = value;
        }

        /// <summary>True while the text is edited in place; the text is then not painted.</summary>
        public bool IsInplaceEditing { get; private set; }

        public void OnStartInplaceEdit()
        {
            IsInplaceEditing = true;
            Document?.SmartRefreshAllViews();
        }

        public void OnEndInplaceEdit()
        {
            IsInplaceEditing = false;
            Document?.SmartRefreshAllViews();
        }

        /// <summary>The text box that edits the text in place; the caller places it with <see cref="NInplaceEditTextBox.Transform"/>.</summary>
        public virtual Control CreateInplaceEditControl(NPointF point) => new NInplaceEditTextBox(Bounds) { Text = Text, Location = point.ToPoint() };

        public override void Paint(NPaintContext context)
        {
            if (!Visible || IsInplaceEditing) return;
            context.TextRenderer.PaintText(ComposeStyle().TextStyle ?? new NTextStyle(), Text, Bounds);
        }
    }

    public enum ShapeElementsMask { None = 0, Ports = 1, Labels = 2, Plugs = 4, Primitives = 8, All = Ports | Labels | Plugs | Primitives }

    /// <summary>Base of the shape's element collections (primitives, ports, labels, plugs).</summary>
    [Serializable]
    public abstract class NShapeElementsCollection : NDiagramElementCollection
    {
        /// <summary>The shape that holds this collection.</summary>
        public NShape Shape => ParentNode as NShape;
    }

    /// <summary>The primitives of a shape.</summary>
    [Serializable]
    public class NPrimitiveModelCollection : NShapeElementsCollection
    {
    }

    /// <summary>The ports of a shape.</summary>
    [Serializable]
    public class NPortCollection : NShapeElementsCollection
    {
        public Guid DefaultInwardPortUniqueId { get; set; }

        /// <summary>The default port, or the first one.</summary>
        public NPort DefaultInwardPort => (GetChildFromUniqueId(DefaultInwardPortUniqueId) ?? GetChildAt(0)) as NPort;

        internal override void ReplaceReferences(Hashtable mapUIds) => DefaultInwardPortUniqueId = Map(mapUIds, DefaultInwardPortUniqueId);

        public NPort GetChildFromId(int id) => Children(null).OfType<NPort>().FirstOrDefault(p => p.Id == id);
    }

    /// <summary>The labels of a shape.</summary>
    [Serializable]
    public class NLabelCollection : NShapeElementsCollection
    {
        public Guid DefaultLabelUniqueId { get; set; }

        /// <summary>The default label, or the first one.</summary>
        public NLabel DefaultLabel => (GetChildFromUniqueId(DefaultLabelUniqueId) ?? GetChildAt(0)) as NLabel;

        internal override void ReplaceReferences(Hashtable mapUIds) => DefaultLabelUniqueId = Map(mapUIds, DefaultLabelUniqueId);
    }

    /// <summary>The plugs of a connector.</summary>
    [Serializable]
    public class NPlugCollection : NShapeElementsCollection
    {
    }

    /// <summary>A shape: primitives, ports and labels; it moves them when its bounds change.</summary>
    [Serializable]
    public class NShape : NModel
    {
        public NShape()
        {
            Protection = new NAbilities(AbilitiesMask.None);
        }

        public NPrimitiveModelCollection Primitives => GetCollection<NPrimitiveModelCollection>();

        public NPortCollection Ports => GetCollection<NPortCollection>();

        public NLabelCollection Labels => GetCollection<NLabelCollection>();

        public NPlugCollection Plugs => GetCollection<NPlugCollection>();

        public NStartPlug StartPlug => Plugs?.Children(null).OfType<NStartPlug>().FirstOrDefault();

        public NEndPlug EndPlug => Plugs?.Children(null).OfType<NEndPlug>().FirstOrDefault();

        public RouteObstacleType RouteObstacleType { get; set; } = RouteObstacleType.Avoid;

        /// <summary>The position of the shape among its siblings.</summary>
        public int ZOrder => ParentNode is NDiagramElementContainer c ? c.IndexOfChild(this) : -1;

        /// <summary>The size of the model the primitives make.</summary>
        public float ModelWidth => PrimitivesBounds().Width;

        public float ModelHeight => PrimitivesBounds().Height;

        /// <summary>The text of the default label.</summary>
        public virtual string Text
        {
            get => Labels?.DefaultLabel?.Text;
            set
            {
                if (Labels == null) CreateShapeElements(ShapeElementsMask.Labels);
                if (Labels.DefaultLabel == null) CreateDefaultLabels();
                if (Labels.DefaultLabel != null) Labels.DefaultLabel.Text = value;
            }
        }

        /// <summary>Creates the element collections named by the mask.</summary>
        public void CreateShapeElements(ShapeElementsMask mask)
        {
            if ((mask & ShapeElementsMask.Primitives) != 0 && Primitives == null) AddChild(new NPrimitiveModelCollection());
            if ((mask & ShapeElementsMask.Ports) != 0 && Ports == null) AddChild(new NPortCollection());
            if ((mask & ShapeElementsMask.Labels) != 0 && Labels == null) AddChild(new NLabelCollection());
            if ((mask & ShapeElementsMask.Plugs) != 0 && Plugs == null) AddChild(new NPlugCollection());
        }

        /// <summary>Creates the default label.</summary>
        protected virtual void CreateDefaultLabels()
        {
            CreateShapeElements(ShapeElementsMask.Labels);
            var label = new NBoundsLabel();
            Labels.AddChild(label);
            Labels.DefaultLabelUniqueId = label.UniqueId;
        }

        /// <summary>Fits the bounds to the primitives.</summary>
        public void UpdateModelBounds()
        {
            var bounds = PrimitivesBounds();
            if (!bounds.IsEmpty || Bounds.IsEmpty) SetBoundsCore(bounds);
        }

        private NRectangleF PrimitivesBounds()
        {
            var primitives = Primitives?.Children(null).OfType<NModel>().Select(p => p.Bounds).ToList();
            if (primitives == null || primitives.Count == 0) return Bounds;
            return primitives.Aggregate(NRectangleF.Union);
        }

        protected override void OnBoundsChanged(NRectangleF oldBounds, NRectangleF newBounds)
        {
            base.OnBoundsChanged(oldBounds, newBounds);
            if (oldBounds.Width <= 0 && oldBounds.Height <= 0 && oldBounds.Location == NPointF.Empty) return;
            foreach (var p in Primitives?.Children(null).OfType<NPrimitiveModel>() ?? Enumerable.Empty<NPrimitiveModel>()) p.Map(oldBounds, newBounds);
            foreach (var p in Plugs?.Children(null).OfType<NPlug>() ?? Enumerable.Empty<NPlug>()) p.Location = NPrimitiveModel.MapPoint(p.Location, oldBounds, newBounds);
            foreach (var port in Ports?.Children(null).OfType<NPort>() ?? Enumerable.Empty<NPort>()) port.OnShapeMoved();
        }

        /// <summary>Paints the primitives, then the label text, then the ports.</summary>
        public override void Paint(NPaintContext context)
        {
            if (!Visible) return;
            var primitives = Primitives?.Children(null).OfType<NModel>().ToList();
            if (primitives == null || primitives.Count == 0)
            {
                var style = ComposeStyle();
                var rect = Bounds.ToRectangleF();
                if (style.FillStyle != null)
                    using (var brush = style.FillStyle.CreateBrush(rect)) context.Graphics.FillRectangle(brush, rect);
                using var pen = (style.StrokeStyle ?? new NStrokeStyle()).CreatePen();
                context.Graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
            }
            else
            {
                foreach (var p in primitives) p.Paint(context);
            }
            foreach (var label in Labels?.Children(null).OfType<NLabel>() ?? Enumerable.Empty<NLabel>()) label.Paint(context);
            foreach (var port in Ports?.Children(null).OfType<NPort>() ?? Enumerable.Empty<NPort>()) port.Paint(context);
        }

        public virtual void OnMouseDown(NMouseEventArgs e)
        {
        }

        public virtual void OnMouseUp(NMouseEventArgs e)
        {
        }

        public virtual void OnMouseEnter(NViewEventArgs e)
        {
        }

        public virtual void OnMouseLeave(NViewEventArgs e)
        {
        }

        public virtual void OnDoubleClick(NViewEventArgs e)
        {
        }

        private T GetCollection<T>() where T : class => Children(null).OfType<T>().FirstOrDefault();
    }

    /// <summary>A shape built from primitives.</summary>
    [Serializable]
    public class NCompositeShape : NShape
    {
        public NCompositeShape()
        {
            CreateShapeElements(ShapeElementsMask.Primitives);
        }
    }

    /// <summary>A rectangle shape with a text label.</summary>
    [Serializable]
    public class NRectangleShape : NShape
    {
        public NRectangleShape() : this(NRectangleF.Empty) { }

        public NRectangleShape(NRectangleF rect)
        {
            SetBoundsCore(rect);
            CreateShapeElements(ShapeElementsMask.Labels);
            CreateDefaultLabels();
        }

        public NRectangleShape(float x, float y, float width, float height) : this(new NRectangleF(x, y, width, height)) { }
    }

    /// <summary>A shape that shows only a text, held by one text primitive.</summary>
    [Serializable]
    public class NTextShape : NShape
    {
        public NTextShape() : this(string.Empty, NRectangleF.Empty) { }

        public NTextShape(string text, NRectangleF rect) : this(new NTextPrimitive(text, rect)) { }

        public NTextShape(string text, float x, float y, float width, float height) : this(text, new NRectangleF(x, y, width, height)) { }

        public NTextShape(NTextPrimitive primitive)
        {
            CreateShapeElements(ShapeElementsMask.Primitives);
            Primitives.AddChild(primitive);
            SetBoundsCore(primitive.Bounds);
        }

        /// <summary>The text primitive.</summary>
        public NTextPrimitive Primitive => Primitives?.Children(null).OfType<NTextPrimitive>().FirstOrDefault();

        public override string Text
        {
            get => Primitive?.Text;
            set
            {
                if (Primitive != null) Primitive.Text = value;
            }
        }

        /// <summary>The length of the text.</summary>
        public int Length => Text?.Length ?? 0;
    }

    /// <summary>A label: a text in the bounds of its shape.</summary>
    [Serializable]
    public abstract class NLabel : NStyleableElement
    {
        private string _text;

        public string Text
        {
            get => _text;
            set
            {
                if (_text == value) return;
                var old = _text;
                var sink = Document?.EventSinkService;
                if (sink != null && !sink.OnPropertyChanging(this, nameof(Text), old, value)) return;
                _text = value;
                sink?.OnPropertyChanged(this, nameof(Text), old, value);
            }
        }

        /// <summary>The shape the label belongs to.</summary>
        public NShape Shape => (ParentNode as NShapeElementsCollection)?.Shape;

        /// <summary>The box the text is laid into.</summary>
        public virtual NRectangleF GetTextBounds() => Shape?.Bounds ?? NRectangleF.Empty;

        public void Paint(NPaintContext context)
        {
            if (string.IsNullOrEmpty(Text)) return;
            var style = Style?.TextStyle ?? Shape?.ComposeStyle().TextStyle ?? new NTextStyle();
            context.TextRenderer.PaintText(style, Text, GetTextBounds());
        }

        /// <summary>The control that edits the text in place, at a device point.</summary>
        public virtual Control CreateInplaceEditControl(NPointF point)
        {
            return new NInplaceEditTextBox(this) { Text = Text, Location = point.ToPoint(), Width = 120 };
        }
    }

    /// <summary>A label laid into the bounds of its shape.</summary>
    [Serializable]
    public class NBoundsLabel : NLabel
    {
    }

    /// <summary>The text box that edits a text in place over its scene bounds; a label's text is written back when it loses focus.</summary>
    public class NInplaceEditTextBox : TextBox
    {
        private readonly NRectangleF _sceneBounds;

        public NInplaceEditTextBox(NRectangleF sceneBounds)
        {
            _sceneBounds = sceneBounds;
            BorderStyle = BorderStyle.FixedSingle;
        }

        public NInplaceEditTextBox(NLabel label) : this(label.GetTextBounds())
        {
            Label = label;
        }

        public NLabel Label { get; }

        /// <summary>Places the box over the scene bounds with the scene-to-device transformation.</summary>
        public void Transform(NMatrix2DF sceneToDevice)
        {
            var rect = sceneToDevice.TransformBounds(_sceneBounds).ToRectangle();
            Bounds = new Rectangle(rect.X, rect.Y, Math.Max(rect.Width, 40), Math.Max(rect.Height, PreferredHeight));
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            Commit();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible) Commit();
        }

        /// <summary>Writes the text to the label once and takes the box off its parent.</summary>
        private void Commit()
        {
            if (Label == null || _committed || Parent == null) return;
            _committed = true;
            Label.Text = Text;
            var parent = Parent;
            parent.BeginInvoke(new Action(() =>
            {
                parent.Controls.Remove(this);
                Dispose();
            }));
        }

        private bool _committed;
    }
}

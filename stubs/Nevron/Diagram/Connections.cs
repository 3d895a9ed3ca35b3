// Stand-in for the diagram library's ports, plugs and connectors (Nevron.Diagram).
using System.Drawing;
using System.Drawing.Drawing2D;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram
{
    public enum PointIndexMode { Normal, First, Start, Last, End, Custom, UserDefined }

    public enum RoutableConnectorType { Orthogonal, Rectilinear, DynamicHV, DynamicPolyline }

    public enum RerouteAutomatically { Never, No, Always, WhenNeeded, OnMovedOnLoadFile }

    /// <summary>A point that belongs to a shape.</summary>
    [Serializable]
    public abstract class NShapePoint : NDiagramElement
    {
        /// <summary>The shape that holds this point.</summary>
        public NShape Shape => (ParentNode as NShapeElementsCollection)?.Shape;

        /// <summary>The point in scene coordinates.</summary>
        public abstract NPointF Location { get; set; }
    }

    /// <summary>A point that takes part in a connection.</summary>
    [Serializable]
    public abstract class NConnectionPoint : NShapePoint
    {
        /// <summary>The port this point is connected to.</summary>
        public NPort InwardPort { get; internal set; }
    }

    /// <summary>A port of a shape: plugs connect to it.</summary>
    [Serializable]
    public abstract class NPort : NConnectionPoint
    {
        private readonly NNodeList _plugs = new NNodeList();

        /// <summary>The plugs connected to this port (not the ports glued to it), as a list of their own: plugs may be connected and disconnected while it is walked.</summary>
        public NNodeList Plugs => new NNodeList(_plugs.OfType<NPlug>());

        /// <summary>The plugs and ports glued to this port.</summary>
        public NNodeList ConnectedPoints => _plugs;

        /// <summary>Glues this port to another port.</summary>
        public bool Connect(NPort port)
        {
            if (port == null || port == this) return false;
            var sink = Document?.EventSinkService;
            if (sink != null && !sink.OnConnecting(this, port)) return false;
            InwardPort = port;
            port.AttachPoint(this);
            sink?.OnConnected(this, port);
            return true;
        }

        internal void AttachPoint(NConnectionPoint point)
        {
            if (!_plugs.Contains(point)) _plugs.Add(point);
        }

        internal void Detach(NConnectionPoint point) => _plugs.Remove(point);

        /// <summary>Moves the connected plugs along with the port.</summary>
        internal void OnShapeMoved()
        {
            var location = Location;
            foreach (var plug in _plugs.OfType<NPlug>()) plug.FollowPort(location);
        }

        public override object Clone()
        {
            var clone = (NPort)base.Clone();
            typeof(NPort).GetField(nameof(_plugs), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(clone, new NNodeList());
            return clone;
        }

        /// <summary>Paints the port as a small cross.</summary>
        public void Paint(NPaintContext context)
        {
            var p = Location;
            using var pen = new Pen(Color.SteelBlue, 0.2f);
            context.Graphics.DrawLine(pen, p.X - 0.8f, p.Y - 0.8f, p.X + 0.8f, p.Y + 0.8f);
            context.Graphics.DrawLine(pen, p.X - 0.8f, p.Y + 0.8f, p.X + 0.8f, p.Y - 0.8f);
        }
    }

    /// <summary>A port glued to a point of one of its shape's primitives (the anchor).</summary>
    [Serializable]
    public class NPointPort : NPort
    {
        public NPointPort()
        {
        }

        public NPointPort(Guid anchorUniqueId, PointIndexMode mode, int customIndex)
        {
            AnchorUniqueId = anchorUniqueId;
            PointIndexMode = mode;
            CustomPointIndex = customIndex;
        }

        public Guid AnchorUniqueId { get; set; }

        internal override void ReplaceReferences(System.Collections.Hashtable mapUIds) => AnchorUniqueId = Map(mapUIds, AnchorUniqueId);

        public PointIndexMode PointIndexMode { get; set; }

        public int CustomPointIndex { get; set; }

        public override NPointF Location
        {
            get
            {
                var shape = Shape;
                if (shape == null) return NPointF.Empty;
                var anchor = shape.Primitives?.GetChildFromUniqueId(AnchorUniqueId) as NModel;
                switch (anchor)
                {
                    case NLinePath line:
                        return PointIndexMode is PointIndexMode.Last or PointIndexMode.End ? line.EndPoint
                            : PointIndexMode is PointIndexMode.Custom or PointIndexMode.UserDefined && CustomPointIndex > 0 ? line.EndPoint
                            : line.StartPoint;
                    case NPolygonPath polygon when polygon.Points.Length > 0:
                        return PointIndexMode is PointIndexMode.Last or PointIndexMode.End ? polygon.Points[polygon.Points.Length - 1]
                            : polygon.Points[Math.Min(Math.Max(CustomPointIndex, 0), polygon.Points.Length - 1)];
                    case NModel model:
                        return model.Center;
                    default:
                        return shape.Center;
                }
            }
            set { }
        }
    }

    /// <summary>An end of a connector; it connects to a port.</summary>
    [Serializable]
    public abstract class NPlug : NConnectionPoint
    {
        private NPointF _location;

        public override NPointF Location
        {
            get => _location;
            set => _location = value;
        }

        /// <summary>Connects to a port, unless the document's event sink cancels it.</summary>
        public bool Connect(NPort port)
        {
            if (port == null) return false;
            var sink = Document?.EventSinkService;
            if (sink != null && !sink.OnConnecting(this, port)) return false;
            Disconnect();
            InwardPort = port;
            port.AttachPoint(this);
            FollowPort(port.Location);
            sink?.OnConnected(this, port);
            return true;
        }

        /// <summary>Leaves the port it is connected to.</summary>
        public void Disconnect()
        {
            var port = InwardPort;
            if (port == null) return;
            port.Detach(this);
            InwardPort = null;
            Document?.EventSinkService.OnDisconnected(this, port);
        }

        internal void FollowPort(NPointF location)
        {
            _location = location;
            (Shape as NPolyPathShape)?.OnPlugMoved(this);
        }
    }

    /// <summary>The first end of a connector.</summary>
    [Serializable]
    public class NStartPlug : NPlug
    {
    }

    /// <summary>The last end of a connector.</summary>
    [Serializable]
    public class NEndPlug : NPlug
    {
    }

    /// <summary>A shape drawn as a polyline through its points.</summary>
    [Serializable]
    public class NPolyPathShape : NShape
    {
        private NPointF[] _points = new NPointF[0];

        public virtual NPointF[] Points
        {
            get => (NPointF[])_points.Clone();
            set
            {
                _points = value ?? new NPointF[0];
                SetBoundsCore(NRectangleF.FromPoints(_points));
            }
        }

        public int PointsCount => _points.Length;

        /// <summary>The length of the polyline.</summary>
        public float Length
        {
            get
            {
                float length = 0f;
                for (int i = 1; i < _points.Length; i++)
                    length += (float)Math.Sqrt(Math.Pow(_points[i].X - _points[i - 1].X, 2) + Math.Pow(_points[i].Y - _points[i - 1].Y, 2));
                return length;
            }
        }

        public void AddPoint(NPointF point) => InsertPoint(_points.Length, point);

        public NPointF StartPoint
        {
            get => _points.Length > 0 ? _points[0] : NPointF.Empty;
            set => SetPointAt(0, value);
        }

        public NPointF EndPoint
        {
            get => _points.Length > 0 ? _points[_points.Length - 1] : NPointF.Empty;
            set => SetPointAt(_points.Length - 1, value);
        }

        public NPointF GetPointAt(int index) => _points[index];

        public void SetPointAt(int index, NPointF point)
        {
            if (index < 0 || index >= _points.Length) return;
            var points = Points;
            points[index] = point;
            Points = points;
        }

        public void InsertPoint(int index, NPointF point)
        {
            var list = _points.ToList();
            list.Insert(Math.Min(Math.Max(index, 0), list.Count), point);
            Points = list.ToArray();
        }

        internal virtual void OnPlugMoved(NPlug plug)
        {
        }

        protected override void OnBoundsChanged(NRectangleF oldBounds, NRectangleF newBounds)
        {
            _points = _points.Select(p => NPrimitiveModel.MapPoint(p, oldBounds, newBounds)).ToArray();
            foreach (var p in Plugs?.Children(null).OfType<NPlug>() ?? Enumerable.Empty<NPlug>()) p.Location = NPrimitiveModel.MapPoint(p.Location, oldBounds, newBounds);
        }

        public override bool HitTest(NPointF point)
        {
            if (!Visible || _points.Length < 2) return false;
            using var path = new GraphicsPath();
            path.AddLines(_points.Select(p => p.ToPointF()).ToArray());
            using var pen = new Pen(Color.Black, 2f);
            return path.IsOutlineVisible(point.ToPointF(), pen);
        }

        public override void Paint(NPaintContext context)
        {
            if (!Visible || _points.Length < 2) return;
            var stroke = ComposeStyle().StrokeStyle ?? new NStrokeStyle();
            using var pen = stroke.CreatePen();
            context.Graphics.DrawLines(pen, _points.Select(p => p.ToPointF()).ToArray());
        }
    }

    /// <summary>A connector between two ports; its ends follow the ports.</summary>
    [Serializable]
    public class NRoutableConnector : NPolyPathShape
    {
        public NRoutableConnector() : this(RoutableConnectorType.Orthogonal, RerouteAutomatically.Never) { }

        public NRoutableConnector(RoutableConnectorType type, RerouteAutomatically reroute)
        {
            ConnectorType = type;
            RerouteAutomatically = reroute;
            CreateShapeElements(ShapeElementsMask.Plugs | ShapeElementsMask.Labels);
            Plugs.AddChild(new NStartPlug());
            Plugs.AddChild(new NEndPlug());
            Points = new[] { NPointF.Empty, NPointF.Empty };
        }

        public NRoutableConnector(RoutableConnectorType type, NPointF[] points) : this(type, RerouteAutomatically.Never)
        {
            Points = points;
            StartPlug.Location = StartPoint;
            EndPlug.Location = EndPoint;
        }

        public RoutableConnectorType ConnectorType { get; set; }

        public RerouteAutomatically RerouteAutomatically { get; set; }

        /// <summary>The shape the start plug is connected to.</summary>
        public NShape FromShape => StartPlug?.InwardPort?.Shape;

        /// <summary>The shape the end plug is connected to.</summary>
        public NShape ToShape => EndPlug?.InwardPort?.Shape;

        public virtual bool CanReroute() => RerouteAutomatically != RerouteAutomatically.Never && RerouteAutomatically != RerouteAutomatically.No;

        /// <summary>Joins neighbouring points closer than the distance.</summary>
        public virtual void MergePoints(float distance)
        {
            var result = new List<NPointF>();
            foreach (var p in _PointsOrEmpty())
                if (result.Count == 0 || Math.Abs(result[result.Count - 1].X - p.X) + Math.Abs(result[result.Count - 1].Y - p.Y) > distance) result.Add(p);
            if (result.Count >= 2) Points = result.ToArray();
        }

        /// <summary>Lays an orthogonal route between the two ends.</summary>
        public void Reroute()
        {
            // In this stub, Reroute always lays the same route of four points, bending at the
            // midpoint's X, whatever ConnectorType holds and whatever shapes lie in the way. For
            // example, ends (0,0) and (10,4) give (0,0), (5,0), (5,4), (10,4). Nevron's routable
            // connectors instead choose their route by their type and route around obstacles.
            var s = StartPoint;
            var e = EndPoint;
            float midX = (s.X + e.X) / 2f;
            Points = new[] { s, new NPointF(midX, s.Y), new NPointF(midX, e.Y), e };
        }

        internal override void OnPlugMoved(NPlug plug)
        {
            if (PointsCount < 2) return;
            if (plug is NStartPlug) StartPoint = plug.Location;
            else EndPoint = plug.Location;
        }

        private NPointF[] _PointsOrEmpty() => Points ?? new NPointF[0];

        public override void Paint(NPaintContext context)
        {
            base.Paint(context);
            foreach (var label in Labels?.Children(null).OfType<NLabel>() ?? Enumerable.Empty<NLabel>()) label.Paint(context);
        }
    }
}

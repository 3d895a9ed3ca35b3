// Stand-in for the diagram library's documents (Nevron.Diagram): layers, style sheets, the event sink, services, views and transactions.
using System.Reflection;
using System.Runtime.Serialization;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram
{
    /// <summary>An event about a document.</summary>
    public class NDocumentEventArgs : EventArgs
    {
        public NDocumentEventArgs(NDocument document)
        {
            Document = document;
        }

        public NDocument Document { get; }
    }

    public delegate void DocumentEventHandler(NDocumentEventArgs args);

    /// <summary>The title and other facts of a document.</summary>
    [Serializable]
    public class NDocumentInfo
    {
        public string Title { get; set; }

        public string Author { get; set; }

        public string Description { get; set; }
    }

    /// <summary>A document: the root of a node tree, with services, an event sink and the views that show it.</summary>
    [Serializable]
    public abstract class NDocument : NDiagramElementContainer, ISerializable, IDisposable, INServiceProvider
    {
        [NonSerialized]
        private NServiceManager _serviceManager;
        [NonSerialized]
        private NDocumentEventSinkService _eventSinkService;
        [NonSerialized]
        private List<NView> _views;
        [NonSerialized]
        private int _initCount;
        [NonSerialized]
        private int _updateCount;
        [NonSerialized]
        private NHistoryService _historyService;
        [NonSerialized]
        private bool _isModified;

        protected NDocument()
        {
            CreateDocumentObjects();
        }

        /// <summary>Reads back the fields that the library's classes wrote in <see cref="GetObjectData"/>.</summary>
        protected NDocument(SerializationInfo info, StreamingContext context)
        {
            CreateDocumentObjects();
            foreach (var field in LibraryFields())
            {
                try
                {
                    field.SetValue(this, info.GetValue(FieldKey(field), field.FieldType));
                }
                catch (SerializationException)
                {
                    // A field missing from an older file keeps its default.
                }
            }
        }

        public NDocumentInfo Info { get; set; } = new NDocumentInfo();

        public NServiceManager ServiceManager
        {
            get => _serviceManager;
            set => _serviceManager = value ?? throw new ArgumentNullException(nameof(value));
        }

        public new NDocumentEventSinkService EventSinkService => _eventSinkService;

        public NHistoryService HistoryService => _historyService;

        /// <summary>The views that show this document.</summary>
        public NView[] Views => _views.ToArray();

        /// <summary>Set when the document changes; raises <see cref="Modified"/> when it becomes set.</summary>
        public bool IsModified
        {
            get => _isModified;
            set
            {
                if (_isModified == value) return;
                _isModified = value;
                if (value) Modified?.Invoke(new NDocumentEventArgs(this));
            }
        }

        [field: NonSerialized]
        public event DocumentEventHandler Modified;

        /// <summary>The first view that shows the document.</summary>
        public NDrawingView GetMainView() => _views.OfType<NDrawingView>().FirstOrDefault();

        public bool IsInitializing => _initCount > 0;

        public bool IsUpdating => _updateCount > 0;

        public INService GetServiceOfType(Type type) => _serviceManager.GetServiceOfType(type);

        /// <summary>The element of this document with the unique id.</summary>
        public INElement GetElementFromUniqueId(Guid uniqueId)
        {
            if (UniqueId == uniqueId) return this;
            return SelfAndDescendants().FirstOrDefault(e => e.UniqueId == uniqueId) as INElement;
        }

        public void BeginInit() => _initCount++;

        public void EndInit()
        {
            if (_initCount > 0) _initCount--;
            if (_initCount == 0) SmartRefreshAllViews();
        }

        public void BeginUpdate() => _updateCount++;

        public void EndUpdate()
        {
            if (_updateCount > 0) _updateCount--;
            if (_updateCount == 0) SmartRefreshAllViews();
        }

        public bool StartTransaction(string description)
        {
            BeginUpdate();
            return true;
        }

        public NTransactionResult Commit()
        {
            if (!IsInitializing) IsModified = true;
            EndUpdate();
            return new NTransactionResult(string.Empty);
        }

        public void Rollback() => EndUpdate();

        /// <summary>Has the views repainted once the program is idle, unless the document is being initialized or updated.</summary>
        public void SmartRefreshAllViews()
        {
            if (_initCount != 0 || _updateCount != 0) return;
            foreach (var view in _views) view.SmartRefresh();
            ViewsRefreshed?.Invoke();
        }

        public void RefreshAllViews()
        {
            foreach (var view in _views) view.Refresh();
            ViewsRefreshed?.Invoke();
        }

        /// <summary>Raised when the views show the document again: library views, which are lists, load its masters anew.</summary>
        [field: NonSerialized]
        internal event Action ViewsRefreshed;

        public void UpdateAllViews() => RefreshAllViews();

        internal void AttachView(NView view)
        {
            if (!_views.Contains(view)) _views.Add(view);
        }

        internal void DetachView(NView view) => _views.Remove(view);

        public override void CreateNonSerializedObjects()
        {
            base.CreateNonSerializedObjects();
        }

        /// <summary>Called once the document has been read back.</summary>
        protected virtual void OnDeserialized()
        {
            CreateNonSerializedObjects();
        }

        /// <summary>Writes the fields that the library's classes hold; derived classes add their own.</summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            foreach (var field in LibraryFields()) info.AddValue(FieldKey(field), field.GetValue(this), field.FieldType);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        private void CreateDocumentObjects()
        {
            _serviceManager = new NServiceManager();
            _eventSinkService = new NDocumentEventSinkService(this);
            _views = new List<NView>();
            _historyService = new NHistoryService();
        }

        private IEnumerable<FieldInfo> LibraryFields()
        {
            var assembly = typeof(NDocument).Assembly;
            for (var type = GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (type.Assembly != assembly) continue;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsNotSerialized && !field.FieldType.IsSubclassOf(typeof(Delegate))) yield return field;
            }
        }

        private static string FieldKey(FieldInfo field) => field.DeclaringType.Name + "." + field.Name;
    }

    /// <summary>The undo history of the library; the project keeps its own, so this one only records its state.</summary>
    public class NHistoryService
    {
        public ServiceStatus Status { get; private set; } = ServiceStatus.Started;

        public void Stop() => Status = ServiceStatus.Stopped;

        public void Pause() => Status = ServiceStatus.Paused;

        public void Resume() => Status = ServiceStatus.Started;
    }

    /// <summary>A layer of a drawing: it holds shapes.</summary>
    [Serializable]
    public class NLayer : NDiagramElementContainer
    {
    }

    /// <summary>The layers of a drawing.</summary>
    [Serializable]
    public class NLayerCollection : NDiagramElementContainer
    {
    }

    /// <summary>A named style that elements refer to by name.</summary>
    [Serializable]
    public class NStyleSheet : NStyleableElement
    {
        public NStyleSheet(string name)
        {
            Name = name;
        }
    }

    /// <summary>The style sheets of a drawing.</summary>
    [Serializable]
    public class NStyleSheetCollection : NDiagramElementContainer
    {
    }

    /// <summary>The settings of the connector router.</summary>
    [Serializable]
    public class NRoutingManager
    {
        public bool Enabled { get; set; }

        public float MergePointDistance { get; set; }
    }

    /// <summary>The settings of the line bridges.</summary>
    [Serializable]
    public class NBridgeManager
    {
        public bool Enabled { get; set; }
    }

    /// <summary>A drawing: layers of shapes over a background, measured in a unit.</summary>
    [Serializable]
    public class NDrawingDocument : NDocument
    {
        private readonly NLayerCollection _layers = new NLayerCollection();
        private readonly NStyleSheetCollection _styleSheets = new NStyleSheetCollection();
        private NRectangleF _bounds = new NRectangleF(0, 0, 297, 210);

        public NDrawingDocument()
        {
            Style.InteractivityStyle = new NInteractivityStyle();
            AddChild(_layers);
            AddChild(_styleSheets);
            var layer = new NLayer { Name = "Layer 1" };
            _layers.AddChild(layer);
            ActiveLayerUniqueId = layer.UniqueId;
            IsModified = false;
            CreateNonSerializedObjects();
        }

        protected NDrawingDocument(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public NLayerCollection Layers => _layers;

        public NStyleSheetCollection StyleSheets => _styleSheets;

        public Guid ActiveLayerUniqueId { get; set; }

        /// <summary>The layer new shapes go to.</summary>
        public NLayer ActiveLayer
        {
            get => (_layers.GetChildFromUniqueId(ActiveLayerUniqueId) ?? _layers.GetChildAt(0)) as NLayer;
            set => ActiveLayerUniqueId = value?.UniqueId ?? Guid.Empty;
        }

        public NRectangleF Bounds
        {
            get => _bounds;
            set
            {
                if (_bounds == value) return;
                _bounds = value;
                OnBoundsChanged();
                SmartRefreshAllViews();
            }
        }

        public NPointF Location
        {
            get => _bounds.Location;
            set => Bounds = new NRectangleF(value, _bounds.Size);
        }

        public float Width
        {
            get => _bounds.Width;
            set => Bounds = new NRectangleF(_bounds.X, _bounds.Y, value, _bounds.Height);
        }

        public float Height
        {
            get => _bounds.Height;
            set => Bounds = new NRectangleF(_bounds.X, _bounds.Y, _bounds.Width, value);
        }

        public NMeasurementUnit MeasurementUnit { get; set; } = NGraphicsUnit.Millimeter;

        public NBackgroundStyle BackgroundStyle { get; set; } = new NBackgroundStyle();

        public NRoutingManager RoutingManager { get; } = new NRoutingManager();

        public NBridgeManager BridgeManager { get; } = new NBridgeManager();

        protected virtual void OnBoundsChanged()
        {
        }

        /// <summary>Grows or shrinks the bounds to hold every shape.</summary>
        public void SizeToContent() => SizeToContent(NSizeF.Empty, new NMargins(0f));

        /// <summary>Fits the bounds to the shapes plus the margins, at least the minimum size.</summary>
        public void SizeToContent(NSizeF minSize, NMargins margins)
        {
            var shapes = _layers.Descendants(null, 2).OfType<NModel>().Select(m => m.Bounds).ToList();
            var content = shapes.Count == 0 ? new NRectangleF(_bounds.Location, NSizeF.Empty) : shapes.Aggregate(NRectangleF.Union);
            content = NRectangleF.FromLTRB(content.X - margins.Left, content.Y - margins.Top, content.Right + margins.Right, content.Bottom + margins.Bottom);
            Bounds = new NRectangleF(content.X, content.Y, Math.Max(content.Width, minSize.Width), Math.Max(content.Height, minSize.Height));
        }

        public void AddStyleSheet(NStyleSheet styleSheet)
        {
            var old = _styleSheets.GetChildByName(styleSheet.Name);
            if (old != null) _styleSheets.RemoveChild(old);
            _styleSheets.AddChild(styleSheet);
        }

        public void AddStyleSheet(string name, NFillStyle fillStyle, NStrokeStyle strokeStyle) =>
            AddStyleSheet(new NStyleSheet(name) { Style = { FillStyle = fillStyle, StrokeStyle = strokeStyle } });

        /// <summary>Paints the background of the drawing.</summary>
        public virtual void PaintBackground(NPaintContext context)
        {
            context.BackgroundStyleRenderer.PaintBackground(BackgroundStyle, Bounds);
        }

        /// <summary>Paints every visible layer's visible models, in order (a hidden model is not painted, whatever its Paint does).</summary>
        public void PaintContent(NPaintContext context)
        {
            foreach (var layer in _layers.Children(null).OfType<NLayer>())
                foreach (var model in layer.Children(null).OfType<NModel>().Where(model => model.Visible))
                    model.Paint(context);
        }
    }
}

/*
 * Manages the execution-order overlay on a diagram, held in a layer named "LayerOrderExecution".
 * CreateLayer builds that layer with a half-transparent background as its first child.
 * CreateOrderShapes asks each ordering node of a group in the first layer for its shape.
 * InsertOrderShapes then places those shapes after the background. A one-shot timer, armed by
 * StartTimer, later clears the shapes' strokes on the UI context. The INService lifecycle members
 * do nothing apart from Dispose.
 */
using Nevron.Dom;
using System.Drawing;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using SynchronizationContext = System.Threading.SynchronizationContext;
using Timer = System.Threading.Timer;

namespace ProgramRelayFBD;

/// <summary>
/// Executing sequence
/// </summary>
internal sealed class OrderLayerService : INService {
  internal OrderLayerService(NDrawingDocument drawingDocument) {
    if (drawingDocument == null)
      throw new ArgumentNullException("drawingDocument");
    _drawingDocument = drawingDocument;
    // A synchronization context must be current at construction, since every timer tick is posted
    // through it.
    _syncContext = SynchronizationContext.Current;
    // The timer is created without a due time, so it stays idle until StartTimer arms it.
    _timer = new Timer(state => {
      // The timer callback runs on a pool thread; posting moves the work onto the captured context
      // before it touches the document.
      _syncContext.Post(_ => OnTimerTick(), null);
      });
    }

  private void OnTimerTick() {
    NLayer layer = (NLayer)_drawingDocument.Layers.GetChildByName("LayerOrderExecution");
    if (layer == null)
      return;

    // Every order shape that has a stroke is reset to none, and the views are refreshed once
    // afterwards rather than once per shape.
    foreach (ShapeOrderExecution shape in layer.Children(null).OfType<ShapeOrderExecution>().Where(shape => shape.Style.StrokeStyle != null)) {
      shape.Style.StrokeStyle = null;
      }
    _drawingDocument.SmartRefreshAllViews();
    }

  internal void StartTimer(int timeout) {
    // A period of -1 makes the timer fire once; calling again restarts the countdown.
    _timer.Change(timeout, -1);
    }

  internal ShapeOrderExecution FindShape(INNodeContainer orderLayer, int order) {
    // Returns the first shape with the given order, or null when there is none.
    return orderLayer.Children(null).OfType<ShapeOrderExecution>().ToList().FirstOrDefault(item => item.ExecutionOrder == order);
    }

  internal GroupOrder GetGroup(NLayer layer) {
    if (layer.Tag == null)
      return GroupOrder.None;
    // A layer without a tag counts as GroupOrder.None; otherwise the stored tag is converted back
    // to the enum.
    return (GroupOrder)Enum.ToObject(typeof(GroupOrder), layer.Tag);
    }

  internal NLayer CreateLayer(GroupOrder group) {
    // The name must match the one OnTimerTick looks up, and the tag holds the group that GetGroup
    // reads back.
    NLayer layer = new(){Name = "LayerOrderExecution", Tag = group};
    // Alpha 128 on white gives a half-transparent cover over the whole document bounds.
    NRectanglePath background = new(_drawingDocument.Bounds) {
      Style = new NStyle {
        FillStyle = new NColorFillStyle(Color.FromArgb(128, Color.White)), 
        StrokeStyle = NativeMethods.StrokeEmpty
        }
      };
    layer.AddChild(background);
    return layer;
    }

  internal void InsertOrderShapes(NLayer orderLayer, IEnumerable<ShapeOrderExecution> orderShapes) {
    NBatchInsert batch = new(_drawingDocument, orderShapes.ToNNodeList());
    // Index 1 puts the shapes after the background at index 0; if the batch cannot insert, nothing
    // happens.
    if (batch.CanInsert(orderLayer, 1, false) == false)
      return;
    batch.Insert(orderLayer, 1, false);
    }

  internal IEnumerable<ShapeOrderExecution>  CreateOrderShapes(GroupOrder group) {
    NLayer programZone = (NLayer)_drawingDocument.Layers.GetChildAt(0);
    // Lazy: each matching node builds its shape from its own Order only when the result is
    // enumerated.
    return programZone.Nodes.OfType<IOrderSorting>()
      .Where(item => item.OrderGroup == group)
      .Select(item => item.CreateOrderShapes(item.Order));
    }

  #region InterfaceImplementations

  /// <summary>
  /// Provides the dispose.
  /// </summary>
  public void Dispose() {
    // Repeated calls are ignored after the first.
    if (_disposed)
      return;
    _timer.Dispose();
    _disposed = true;
    }

  /// <summary>
  /// Provides the references.
  /// </summary>
  /// <param name="referenceType">
  /// Type of the abstraction.
  /// </param>
  /// <returns>
  /// The service provider
  /// </returns>
  /// <exception cref="NotSupportedException"></exception>
  public object ProvideReference(Type referenceType) {
    throw new NotSupportedException();
    }

  /// <summary>
  /// Provides the start.
  /// </summary>
  public void Start() {
    }

  /// <summary>
  /// Provides the stop.
  /// </summary>
  public void Stop() {
    }

  /// <summary>
  /// Provides the pause.
  /// </summary>
  public void Pause() {
    }

  /// <summary>
  /// Provides the resume.
  /// </summary>
  public void Resume() {
    }

  /// <summary>
  /// Provides the restart.
  /// </summary>
  public void Restart() {
    Start();
    }

  /// <summary>
  /// Gets / sets the name.
  /// </summary>
  /// <value>
  /// The name.
  /// </value>
  public string Name { get; set; }

  /// <summary>
  /// Gets the status.
  /// </summary>
  /// <value>
  /// The status.
  /// </value>
  public ServiceStatus Status => default;

  #endregion

  private readonly NDrawingDocument _drawingDocument;
  private readonly Timer _timer;
  private bool _disposed;
  private readonly SynchronizationContext _syncContext;
  }

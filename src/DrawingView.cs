/*
 * A diagram canvas for a function-block scheme that switches between three modes: editing,
 * simulation and online debugging. On entering simulation or debugging it pauses the document's
 * modified, history and connector-point services, keeps their statuses and the modified flag in
 * _documentState, disables the editing tools, and changes the context-menu state; leaving the mode
 * undoes each step. A compiler is created from the DrawingDocument and kept in _compiler, where
 * the simulation, program-creation and debugging paths find it. Copy, paste, macro creation and
 * removal checks are handed to the presenter. Mouse handlers turn right-button drags into panning
 * and keep the connector tool in step with the port under the cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AQteck.MessageBox;
using Microsoft.Win32;
using Nevron;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.ContextMenuToolState;
using ProgramRelayFBD.InfrastructureLayer.Details.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.OnlineDebugging;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD;

/// <summary>
/// Implements many view interfaces over one canvas. Most of them forward to the presenter, the form
/// view or the document's services.
/// </summary>
public sealed class DrawingView : NDrawingView, IActivatedView, InfrastructureLayer.Adapters.ISchemeView, IDrawingView, IDocumentContainerWithLibraryComponents, IDocumentContainer, INServiceProvider, INReferenceProvider, ICopyPaste, ISelectableElement, IOnlineDebuggingSchemeView, INView, IShowingMessage, ICreateMacro
{
    /// <summary>
    /// Passed as the timeout argument to UpdateCurrentCommandBlock each time the view's
    /// transformations change while a started debugging service is registered.
    /// </summary>
    public const int DebugWindowTimeout = 300;

    /// <summary>Определяет, включен ли симулятор</summary>
    public bool IsEnabledSimulator => _simulatorService.Value.Enabled;

    /// <summary>
    /// Определяет, включен ли инструмент создания переменных.
    /// </summary>
    /// <param name="command">Команлда.</param>
    /// <returns>Включен ли инструмент создания переменных.</returns>
    public bool IsEnabledVariableTool(NCommand command)
    {
        // Uses reference equality, so a different object that only equals the menu item does not
        // count. The tool must also be enabled.
        return ReferenceEquals(command.Context, _variableTool.MenuCreateVariable) && _variableTool.Enabled;
    }

    /// <summary>Определяет, включен ли таймер симулятора</summary>
    public bool IsEnabledTimerSimulator => _simulatorService.Value.TimerEnabled;

    /// <summary>Определяет, включены ли часы симулятора</summary>
    public bool IsEnabledClockSimulator => _simulatorService.Value.EnabledClock;

    /// <summary>Определяет, включен ли инструмент введения текста</summary>
    public bool IsTextTool => _textTool.Enabled;

    /// <summary>
    /// Определяет, возможно ли копирование.
    /// </summary>
    public bool IsCanCopy => _drawingViewPresenter.CanCopy() && CanCopy(Selection.Nodes);

    /// <summary>
    /// Определяет, возможно ли вставка.
    /// </summary>
    public bool IsCanPaste => _drawingViewPresenter.CanPaste();

    /// <summary>Обходчик</summary>
    public bool IsEnabledFeedbacksTool => _toolFeedbacks is { Enabled: true };

    /// <summary>Останавливает симулятор, если он запущен</summary>
    public void StopSimulator()
    {
        // Reading Value resolves the lazy service on first use. It throws
        // InvalidOperationException if the view has no DrawingSimulationService.
        if (_simulatorService.Value.Enabled)
        {
            _simulatorService.Value.Stop();
        }
    }

    /// <summary>Возвращает инструмент обратных связей, создавая его при первом обращении</summary>
    internal FeedbacksTool FeedbackTool => _toolFeedbacks ??= new FeedbacksTool();

    /// <summary>Определяет, нужно ли перезапустить симулятор при активации вида</summary>
    internal bool IsNeedResetSimulator
    {
        // Read and cleared by OnActivatedView, which resets the running simulator when the flag is
        // set.
        get => _isNeedResetSimulator;
        set => _isNeedResetSimulator = value;
    }

    /// <summary>Возвращает инструмент создания текстовых областей</summary>
    public MyCreateTextTool TextTool => _textTool;

    /// <summary>Возвращает инструмент создания переменных</summary>
    public MyCreateVariableTool VariableTool => _variableTool;

    /// <summary>Возвращает инструмент создания связей</summary>
    public NCreateConnectorTool ToolConnector => _toolConnector;

    #region FIELDS

    /// <summary>
    /// Created by a field initializer before the constructor body runs. It is disposed in Dispose
    /// and added to the controller's tools in Initialize.
    /// </summary>
    private readonly MyCreateVariableTool _variableTool = new();

    /// <summary>
    /// Replaces the canvas's built-in text tool in Initialize. It turns itself off through
    /// TextTool_CreatedTextShape after one text shape is made.
    /// </summary>
    private readonly MyCreateTextTool _textTool = new();

    /// <summary>
    /// Holds an NMyCreateConnectorTool. OnMouseMove turns it on or off by the port under the
    /// cursor, and the canvas-tool methods enable or disable it directly rather than looking it up
    /// by name.
    /// </summary>
    private readonly BaseCreateConnectorTool _toolConnector;

    /// <summary>
    /// Its state object is switched between the edit, simulate and online-debug states as the modes
    /// change.
    /// </summary>
    private readonly MyContextMenuTool _contextMenuTool;

    /// <summary>
    /// Null until simulation starts, the simulator is reset, or CreateUserPrograms runs.
    /// EnableOnlineDebuggingMode and CompilePrograms rely on it being set.
    /// </summary>
    private BaseCompiler _compiler;

    /// <summary>
    /// Lazy, so the service lookup runs on first use and not in the constructor, before
    /// RegisterServiceManager has installed this view's service manager.
    /// </summary>
    private readonly Lazy<DrawingSimulationService> _simulatorService;

    private readonly IFormView _viewForm;

    /// <summary>
    /// Stays null until FeedbackTool is first read; IsEnabledFeedbacksTool reports false while it
    /// is null.
    /// </summary>
    private FeedbacksTool? _toolFeedbacks = null;

    private bool _isNeedResetSimulator;

    private readonly ILibraryFactory _componentLibraryFactory;

    /// <summary>
    /// Location of the last right-button press. Point.Empty means no press is being tracked.
    /// OnMouseMove compares against it so that a right click without movement does not start
    /// panning.
    /// </summary>
    private Point _panMousePoint = Point.Empty;

    /// <summary>
    /// In the shown code it is only disposed, in Dispose.
    /// </summary>
    private CancellationTokenSource? _simulatorCancellation;

    /// <summary>
    /// Snapshot written by FreezeDocumentServices when a mode starts and read by
    /// DefrostDocumentServices when it ends. The default value (null list, false) means nothing was
    /// frozen.
    /// </summary>
    private (List<ServiceStatus> services, bool isModified) _documentState;

    /// <summary>
    /// One manager per view, passed to every DrawingOnlineDebuggingService this view creates.
    /// </summary>
    private readonly TaskManager _onlineDebuggingTaskManager;

    private readonly IDrawingViewPresenter _drawingViewPresenter;

    /// <summary>
    /// Static, so it is shared by all views. Each constructor overwrites it, and the static
    /// NodeInserted handler hands it to newly inserted elements.
    /// </summary>
    private static IElementMouseActionService? _elementMouseActionService;

    #endregion

    #region CONSTRUCTORS

    internal DrawingView(IDrawingViewPresenter drawingViewPresenter,
        IFormView viewForm,
        NDrawingDocument document,
        ILibraryFactory componentLibraryFactory,
        IElementMouseActionService elementMouseActionService) : base()
    {
        // The factory throws InvalidOperationException when the service is not registered, so the
        // first Value read fails loudly instead of returning null.
        _simulatorService = new Lazy<DrawingSimulationService>(() => (DrawingSimulationService?)GetServiceOfType(typeof(DrawingSimulationService)) ?? throw new InvalidOperationException());
        _drawingViewPresenter = drawingViewPresenter;
        _viewForm = viewForm;
        _componentLibraryFactory = componentLibraryFactory;
        _elementMouseActionService = elementMouseActionService;
        // Assigned before the tools and the mouse-service registration, which read the document. A
        // null document throws ArgumentNullException before any tool is created.
        Document = document ?? throw new ArgumentNullException(nameof(document));
        _toolConnector = new NMyCreateConnectorTool(viewForm);
        _onlineDebuggingTaskManager = new TaskManager();
        _contextMenuTool = new MyContextMenuTool(viewForm);
        // Elements already on the active layer get the mouse-action service here. Elements
        // inserted later get it through OnEventSinkServiceNodeInserted once AttachToEvents has
        // subscribed that handler.
        RegisterMouseActionServiceToElements(_elementMouseActionService, document.ActiveLayer.Nodes.OfType<Element>());
    }

    #endregion

    #region METHODS

    /// <summary>
    /// Назначает вставленному элементу сервис действий мыши.
    /// </summary>
    /// <param name="args">Параметры для подписки на событие.</param>
    private static void OnEventSinkServiceNodeInserted(NChildNodeEventArgs args)
    {
        // Only Element children get a service; connectors, text shapes and other nodes are
        // ignored.
        if (args.Child is not Element element)
        {
            return;
        }
        element.MouseActionService = _elementMouseActionService;
    }

    /// <summary>Init </summary>
    public void Initialize()
    {
        // Expected to run once after construction. It configures the grid, visibility and
        // auto-scrolling, swaps in the custom tools, and subscribes the events.
        Grid.CellSizeMode = AutoStepMode.Dynamic;
        Grid.GridStyle = GridStyle.Lines;
        HorizontalRuler.Visible = false;
        VerticalRuler.Visible = false;
        GlobalVisibility.ShowPorts = true;
        GlobalVisibility.ShowShadows = true;
        GlobalVisibility.ShowGuidelines = false;
        WindowBackColor = Color.FloralWhite;
        // Sets the snap mask and the port snap strength; see InitializeSnapManager.
        InitializeSnapManager(SnapManager);
        InteractiveAppearance.SelectedAppearanceChangeMode = AppearanceChangeMode.Interactive;
        InteractiveAppearance.ChangeSelectedText = false;
        AutoScroller.Time = 5;
        AutoScroller.Mode = AutoScrollerMode.Auto;
        AutoScroller.Margins = new NMargins(32);

        // Captured by the pan tool's handler. While panning, the context menu is switched off and
        // its previous state is remembered. For example, if the menu was already disabled when
        // panning began, it stays disabled when panning ends.
        var contextToolEnabled = true;
        var panTool = new MyPanTool();
        panTool.EnabledChanged += (_, _) =>
        {
            if (panTool.Enabled)
            {
                contextToolEnabled = _contextMenuTool.Enabled;
                _contextMenuTool.Enabled = false;
                return;
            }
            _contextMenuTool.Enabled = contextToolEnabled;
        };

        // Tools replaced here keep the canvas's standard names, so EnableCanvasTools and
        // DisableCanvasTools can still find them with GetToolByName.
        this.ReplaceTool(NDWFR.ToolCreateText, TextTool);
        this.ReplaceTool(NDWFR.ToolCreateConnector, ToolConnector);
        this.ReplaceTool(NDWFR.ToolMove, new NMyMoveTool(), true);
        this.ReplaceTool(NDWFR.ToolSelector, new NMySelectorTool(), true);
        this.ReplaceTool(NDWFR.ToolDragDropTarget, new NMyDragDropTargetTool(), true);
        this.ReplaceTool(NDWFR.ToolKeyboard, new NMyKeyboardTool(), true);
        this.ReplaceTool(NDWFR.ToolContextMenu, _contextMenuTool, true);
        this.ReplaceTool(NDWFR.ToolPan, panTool);

        // The variable tool has no built-in counterpart, so it is added rather than replaced.
        Controller.Tools.Add(VariableTool);

        // Must come before the elements update below, which detaches and re-attaches the
        // document's own events but not this view's.
        AttachToEvents();

        UpdateElementsWithoutDocumentModifications();

        // A missing key or value reads as true; text other than True/False throws here during
        // Initialize.
        ChangeGridView(bool.Parse((Registry.GetValue(NativeMethods.KeyUserData, "GridEnabled", true) ?? true).ToString()!), this);
    }

    public override void CreateNonSerializedObjects()
    {
        // The base creates its objects first; then this view's own service manager and services
        // replace the defaults.
        base.CreateNonSerializedObjects();
        RegisterServiceManager();
    }

    public void ShowAutoHiddingMessage(string message)
    {
    }

    public Rectangle GetVisibleClientRectangle()
    {
        return Viewport.ToRectangle();
    }

    protected override void OnTransformationsChanged()
    {
        base.OnTransformationsChanged();
        // Only a registered debugging service whose Status is Started triggers a refresh of the
        // debug window; otherwise a zoom or scroll does nothing extra.
        if (GetServiceOfType(typeof(IDrawingOnlineDebuggingService)) is not IDrawingOnlineDebuggingService { Status: ServiceStatus.Started } debuggingService)
        {
            return;
        }
        UpdateOnlineDebugWindow(debuggingService);
    }

    public async void OnActivatedView()
    {
        // First throws if the view is not hosted inside a Form1.
        var mainForm = this.GetParents().OfType<Form1>().First();
        var result = mainForm.stripTableLayoutPanel;
        var panelTimeSimulator = mainForm.PanelTimeSimulator;

        if (_simulatorService.Value.Enabled)
        {
            // IndexOf returns a negative value when the panel is not yet in the layout; it is then
            // added at column 1, row 0.
            if (result.Controls.IndexOf(panelTimeSimulator) < 0)
            {
                result.Controls.Add(panelTimeSimulator, 1, 0);
            }            

            // The flag is cleared before the await, so an activation that arrives while the reset
            // is still running does not start a second reset.
            if (_isNeedResetSimulator)
            {
                _isNeedResetSimulator = false;
                await ResetSimulator(mainForm);
            }

            var time = _simulatorService.Value.CurrentTime;
            // Days, hours, minutes, seconds and milliseconds of the simulator clock are formatted
            // with the invariant culture into the resource template.
            panelTimeSimulator.Text = string.Format(CultureInfo.InvariantCulture, Resources.String202, time.Days, time.Hours, time.Minutes, time.Seconds, time.Milliseconds);
            mainForm.SelectElement(_simulatorService.Value);
        }
        else
        {
            // In edit mode the property grid shows the current selection, and the simulator time
            // panel is removed if it is present.
            UpdatePropertyView(_viewForm);
            if (result.Controls.IndexOf(panelTimeSimulator) >= 0)
            {
                result.Controls.Remove(panelTimeSimulator);
            }            
        }
    }

    public void OnDeactivatedView()
    {
        // Only the timer is stopped; the simulator stays enabled, so activating the view again
        // finds it still in simulation mode.
        if (_simulatorService.Value.Enabled)
        {
            _simulatorService.Value.StopTimer();
        }

        _viewForm.ResetStatusMessage();
    }

    /// <summary>Dispose</summary>
    protected override void Dispose(bool disposing)
    {
        // The compiler leaves simulator mode before the reference is dropped. Event handlers are
        // detached so the document no longer calls into a disposed view.
        if (disposing)
        {
            if (_compiler != null)
            {
                _compiler.DisableSimulatorMode();
                _compiler = null;
            }

            _variableTool.Dispose();
            _simulatorCancellation?.Dispose();
            DetachFromEvents();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Подключение к событиям
    /// </summary>
    private void AttachToEvents()
    {
        // DetachFromEvents must remove exactly these four subscriptions. The NodeInserted handler
        // is static, so it does not keep this instance alive.
        MultiSelectionEnded += DrawingView_MultiSelectionEnded;
        VariableTool.VariableInserted += VariableTool_VariableInserted;
        TextTool.CreatedTextShape += TextTool_CreatedTextShape;
        Document.EventSinkService.NodeInserted += OnEventSinkServiceNodeInserted;
    }

    /// <summary>
    /// Отключение от событий
    /// </summary>
    internal void DetachFromEvents()
    {
        MultiSelectionEnded -= DrawingView_MultiSelectionEnded;
        VariableTool.VariableInserted -= VariableTool_VariableInserted;
        TextTool.CreatedTextShape -= TextTool_CreatedTextShape;
        Document.EventSinkService.NodeInserted -= OnEventSinkServiceNodeInserted;
    }

    /// <summary>
    /// Выравнивает данные элементы по сетке
    /// </summary>
    /// <param name="nodes">Перечень элементов</param>
    public void AlignToGrid(NNodeList nodes)
    {
        ((NDrawingView)this).AlignToGrid(nodes);
    }

    /// <summary>
    /// Вызывается при появлении элемента текста. Выключает инструмент создания текста
    /// </summary>
    private void TextTool_CreatedTextShape(object sender, EventArgs e)
    {
        // Disables the text tool of whatever view the form reports as active, which is not
        // necessarily the view that raised the event.
        if (_viewForm.GetActiveView() is DrawingView activeView)
        {
            activeView.TextTool.Enabled = false;
        }
    }

    /// <summary>
    /// Создание переменной
    /// </summary>
    private void VariableTool_VariableInserted(object sender, EventArgs e)
    {
        // Turns the variable tool and its menu item off after a single insertion.
        _viewForm.EnableVariableTool(false, VariableTool.MenuCreateVariable, null);
    }

    /// <summary>
    /// Выделение нескольких элементов и отображение этих селектов в СВОЙСТВАХ ЭЛЕМЕНТА
    /// </summary>
    /// <param name="sender">Объект который вызвал событие</param>
    /// <param name="e">Аргументы события</param>
    private void DrawingView_MultiSelectionEnded(object sender, EventArgs e)
    {
        // Only a DrawingView sender is handled; its Selection is taken by the property pattern.
        if (!(sender is DrawingView { Selection: var selection }))
        {
            return;
        }

        // Only elements and text shapes are counted; connectors in the selection are ignored. For
        // example, two elements plus one connector count as two, so the property grid shows the
        // empty placeholder.
        var filter = new NOrFilter(new NInstanceOfTypeFilter(typeof(Element)), new NInstanceOfTypeFilter(typeof(NTextShape)));
        var listForFilter = selection.Nodes.Filter(filter);

        if (listForFilter.Count > 1)
        {
            _viewForm.SelectElement(EmptySelectableElement.Instance);
            return;
        }

        // With no counted nodes the property grid is left as it is.
        if (listForFilter.Count != 1)
        {
            return;
        }

        // The anchor node is used, not the single counted node. If the anchor is a connector,
        // neither case matches and nothing is shown.
        var selectedElement = selection.AnchorNode;
        switch (selectedElement)
        {
            case Element element:
                _viewForm.SelectElement(element);
                break;

            case NTextShape textShape:
                _viewForm.SelectElement(new TextShapeAsSelectableElement(textShape));
                break;
        }
    }

    /// <summary>
    /// События при снятии выделения
    /// </summary>
    /// <param name="node">INode</param>
    public override void OnNodeDeselected(INNode node)
    {
        // After an element or text shape is deselected, the property grid falls back to the view
        // itself.
        base.OnNodeDeselected(node);
        var element = node as Element;
        if (element != null || node is NTextShape)
        {
            _viewForm.SelectElement(this);
        }

        ((ModifiedService)Document.GetServiceOfType(typeof(ModifiedService))).Pause(() =>
        {
            // The visual deselection runs inside ModifiedService.Pause, so changing element or
            // connector appearance is kept out of the modified tracking.
            if (element != null)
            {
                element.Deselect(true);
                return;
            }
            (node as Connector)?.Deselect();
        });
    }

    /// <summary>
    /// Выделение элементов
    /// </summary>
    /// <param name="node">Элемент который был выбран</param>
    public override void OnNodeSelected(INNode node)
    {
        // The modified service is paused around the selection changes and resumed in finally, even
        // when selection throws. When the service is absent, selection still runs.
        base.OnNodeSelected(node);
        var service = Document.GetServiceOfType(typeof(ModifiedService));
        try
        {
            if (service != null)
            {
                service.Pause();
            }

            switch (node)
            {
                case Element element:
                    // An element is selected together with its linked elements, then shown in the
                    // property grid. A connector is brought to front and highlighted instead.
                    SelectElementWithLinks(element);
                    _viewForm.SelectElement(element);
                    break;

                case Connector connector:
                    connector.BringToFront();
                    connector.Select();
                    break;
            }
        }
        finally
        {
            if (service != null)
            {
                service.Resume();
            }
        }
    }

    internal void SelectElementWithLinks(Element element)
    {
        // Симулятор обычный режим
        var realMode = !_simulatorService.Value.Enabled;
        // The snapshot is taken before Select, so linked elements that were already selected are
        // skipped. realMode is false while the simulator is enabled, and it is passed to every
        // Select call.
        var listSelected = this.Selection.Nodes.OfType<Element>().ToList();
        element.Select(realMode);
        var listForSelect = element.GetLinkedElements().Except(listSelected).ToList();
        foreach (var item in listForSelect)
        {
            item.SelectAsConnectedElement(realMode);
        }
    }

    /// <summary>Get instanse DrawingDocument</summary>
    /// <returns>DrawingDocument</returns>
    public DrawingDocument GetDrawingDocument()
    {
        // Throws InvalidOperationException with a resource message when the document is not a
        // DrawingDocument.
        return Document as DrawingDocument ?? throw new InvalidOperationException(Resources.String530);
    }

    public override void ProcessTransactionResult(NTransactionResult result)
    {

    }

    internal void EnableCanvasTools()
    {
        // Tools are looked up by name, and a missing tool is skipped. The connector tool field is
        // used directly. Copy and paste are re-enabled through the presenter.
        var selector = Controller.Tools.GetToolByName(NDWFR.ToolSelector);
        selector?.Enable();
        _toolConnector.Enable();
        var dragDropTool = Controller.Tools.GetToolByName(NDWFR.ToolDragDropTarget);
        dragDropTool?.Enable();
        var moveTool = Controller.Tools.GetToolByName(NDWFR.ToolMove);
        moveTool?.Enable();
        EnableCopyPasteTool();
    }

    public void DisableCanvasTools()
    {
        // The mirror of EnableCanvasTools. It is called when entering simulation or online
        // debugging.
        var selector = Controller.Tools.GetToolByName(NDWFR.ToolSelector);
        selector?.Disable();
        _toolConnector.Disable();

        var dragDropTool = Controller.Tools.GetToolByName(NDWFR.ToolDragDropTarget);
        dragDropTool?.Disable();
        var moveTool = Controller.Tools.GetToolByName(NDWFR.ToolMove);
        moveTool?.Disable();
        DisableCopyPasteTool();

    }

    internal void EnableCopyPasteTool()
    {
        _drawingViewPresenter.ChangeCopyPasteToolEnabled(true);
    }

    internal void DisableCopyPasteTool()
    {
        _drawingViewPresenter.ChangeCopyPasteToolEnabled(false);
    }

    public void SetContextMenuState(IContextMenuToolState menuState)
    {
        _contextMenuTool.ChangeState(menuState);
    }


    internal async Task EnableModeSimulatorAsync(IFormView mainForm)
    {
        // A second call while the simulator is already enabled does nothing.
        if (_simulatorService.Value.Enabled)
        {
            return;
        }

        // The order matters. The shape-bounds service and the context-menu state are set up,
        // editing tools are disabled, and the document services are frozen before the compiler is
        // built. This way the simulation build makes no history or modified entries.
        ServiceManager.AddService(new CalculateShapeBounds(this));
        // Starts from the largest value so the build can lower it to the limit of the block that
        // restricts the cycle.
        _simulatorService.Value.MaxTimeCycle = uint.MaxValue;
        Selection.DeselectAll();
        _contextMenuTool.ChangeState(SimulateContextMenuState.Instance);
        DisableCanvasTools();
        _documentState = FreezeDocumentServices(Document);
        var document = GetDrawingDocument();

        // Exchange stores the new compiler and returns the old one. The old compiler, if any,
        // leaves simulator mode; when there was none, the null-conditional call is skipped.
        Interlocked.Exchange(ref _compiler, document.CreateCompiler(this, true))?.DisableSimulatorMode();
        
        // Exceptions from starting the simulation are aggregated and propagate to the caller.
        await _drawingViewPresenter.StartSimulation(_simulatorService.Value, document, _compiler, new AddValueShapesService(this)).WithAggregatedExceptions();
    }

    internal async Task ResetSimulator(IFormView mainForm)
    {
        if (!_simulatorService.Value.Enabled)
        {
            return;
        }

        // A direct cast: a document that is not a DrawingDocument throws InvalidCastException
        // here, before the try block.
        var document = (DrawingDocument)Document;
        // The build finds the block that limits the cycle again, from the largest limit, as entering the mode does.
        _simulatorService.Value.MaxTimeCycle = uint.MaxValue;
        try
        {
            // Like entering the mode, this builds a fresh compiler and takes the previous one out
            // of simulator mode before the presenter resets the simulation.
            Interlocked.Exchange(ref _compiler, document.CreateCompiler(this, true))?.DisableSimulatorMode();
            await _drawingViewPresenter.ResetSimulation(_simulatorService.Value, document, _compiler).WithAggregatedExceptions();
        }
        catch (CompilerException compilerError)
        {
            // Each element named by the compiler error is marked with the error class. The message
            // is shown together with those nodes so they can be located.
            var nodes = compilerError.Nodes.OfType<Element>().ToArray();
            foreach (var element in nodes)
            {
                _compiler.AddElementWithError(element, compilerError.ErrorClass);
            }
            mainForm.SetExclamationMessage(compilerError.GetBaseException().Message, nodes);
        }
        catch (AggregateException ex)
        {
            // Handle returns true for every inner exception, so nothing is rethrown. Cancellations
            // are silent, and every other inner exception is shown in full.
            ex.Flatten()
              .Handle(item =>
              {
                  if (item is OperationCanceledException)
                  {
                      return true;
                  }
                  mainForm.SetExclamationMessage(item.ToString());
                  return true;
              });
        }
        catch (Exception ex)
        {
            // Any other exception is reported by the full text of its base exception; nothing
            // escapes ResetSimulator.
            mainForm.SetExclamationMessage(ex.GetBaseException().ToString());
        }
    }

    /// <summary>
    /// Reverses EnableModeSimulatorAsync. It takes the compiler out of simulator mode, restores the
    /// edit menu and tools, removes the bounds service, and restores the frozen services and the
    /// modified flag.
    /// </summary>
    internal void DisableModeSimulator()
    {
        if (!_simulatorService.Value.Enabled)
        {
            return;
        }

        _compiler?.DisableSimulatorMode();
        _drawingViewPresenter.DisableSimulationMode(_simulatorService.Value, GetDrawingDocument());
        _contextMenuTool.ChangeState(EditContextMenuToolState.Instance);
        EnableCanvasTools();
        // Looked up by the ICalculateShapeBoundsService type, which finds the CalculateShapeBounds
        // instance added when the mode started.
        ServiceManager.RemoveService(GetServiceOfType(typeof(ICalculateShapeBoundsService)));
        DefrostDocumentServices(Document, _documentState);
        Refresh();
    }

    /// <inheritdoc />
    public void EnableOnlineDebuggingMode(ProgramItem programItem,
        AllowedOnlineDebugMode allowedOnlineDebugMode,
        DebuggingSettingsViewModel debuggingSettingsViewModel,
        IDomainEventHandler<StFunctionBuildingStartedEvent> stFunctionBuildingEventHandler)
    {
        // A compiler must already exist, from CreateUserPrograms or simulation. Otherwise
        // InvalidOperationException is thrown before anything changes.
        if (_compiler == null)
        {
            throw new InvalidOperationException();
        }

        var document = Document as DrawingDocument ?? throw new InvalidOperationException();
        Selection.DeselectAll();
        // Document services are frozen before value shapes and the background colour are changed,
        // so these changes do not mark the document modified.
        _documentState = FreezeDocumentServices(Document);
        var svgImageFactory = SvgImageFactory.FromResource(Resources.fixImage2);
        ServiceManager.AddService(new CalculateShapeBounds(this)
        {
            ImageFactory = svgImageFactory
        });

        // Value shapes are added to the document for displaying debug values.
        new AddValueShapesService(this).AddToDocument(document, _simulatorService.Value);

        document.SetBackgroundColor(NativeMethods.backgroundSimulator);
        _contextMenuTool.ChangeState(OnlineDebugContextMenuState.Instance);

        DisableCanvasTools();

        var visibleWindowSpecification = new ApplicationLayer.OnlineDebugging.VisibleWindowSpecification(this);
        var debugValueRepository = new DebugValueRepository();
        var service = new DrawingOnlineDebuggingService(programItem,
            _onlineDebuggingTaskManager,
            allowedOnlineDebugMode,
            debuggingSettingsViewModel,
            visibleWindowSpecification,
            debugValueRepository,
            stFunctionBuildingEventHandler);

        // The service is registered and paused before the compiler is switched to debugging. It
        // reads values from the same repository and visible-window specification the compiler was
        // given.
        ServiceManager.AddService(service);
        service.Pause();
        _compiler.EnableOnlineDebugging(allowedOnlineDebugMode, debugValueRepository, visibleWindowSpecification);

        // Elements assembled into the program get the debug mouse service. All other elements on
        // the active layer get the empty service, so clicks on them do nothing in debug mode.
        var elements = service.GetAssembledElementsFromDocument(document).ToList();
        var elementMouseActionService = new OnlineDebugModeMouseActionService(debugValueRepository, document, new ChangeFbValue(), new SetPinShapeStyleService()
        {
            SvgImageFactory = svgImageFactory
        });

        RegisterMouseActionServiceToElements(elementMouseActionService, elements);
        RegisterMouseActionServiceToElements(EmptyMouseActionService.Instance, document.ActiveLayer.Nodes.OfType<Element>().Except(elements));

        // Value shapes and background change, so every view of the document is redrawn.
        Simulator.Methods.SetFirstRun(false);
        document.RefreshAllViews();
    }

    ///<inheritdoc/>
    public void DisableOnlineDebuggingMode()
    {
        // The compiler leaves debugging mode first; then value shapes are removed, the default
        // background is restored, and elements get the editing mouse service back.
        _compiler?.DisableOnlineDebugging();

        if (Document is DrawingDocument document)
        {
            new ApplicationLayer.Simulation.RemoveValueShapesService().RemoveAll(document);
            document.SetBackgroundColor(NativeMethods.backgroundDefault);
            document.RefreshAllViews();
            RegisterMouseActionServiceToElements(_elementMouseActionService,
                document.ActiveLayer.Nodes.OfType<Element>());
        }

        // The debug service is stopped, unregistered and disposed if it is disposable. Disposal
        // happens after removal from the service manager.
        if (GetServiceOfType(typeof(IDrawingOnlineDebuggingService)) is IDrawingOnlineDebuggingService service)
        {
            service.DisableDebugMode();
            ServiceManager.RemoveService(service);
            (service as IDisposable)?.Dispose();
        }

        // The bounds service is removed only when present, so calling this without a prior enable
        // does not fail here.
        var calculateShapeBoundsService = GetServiceOfType(typeof(ICalculateShapeBoundsService));
        if (calculateShapeBoundsService != null)
        {
            ServiceManager.RemoveService(calculateShapeBoundsService);
        }

        // Restores the services paused when debugging started and the modified flag saved with
        // them.
        DefrostDocumentServices(Document, _documentState);

        _contextMenuTool.ChangeState(EditContextMenuToolState.Instance);
        EnableCanvasTools();
    }

    ///<inheritdoc/>
    public async Task AttachToDebugProgram(CancellationToken token)
    {
        // Throws InvalidOperationException unless online debugging mode has registered its
        // service.
        if (((NView)this).GetServiceOfType(typeof(IDrawingOnlineDebuggingService)) is not IDrawingOnlineDebuggingService service)
        {
            throw new InvalidOperationException();
        }

        // Exceptions and cancellation from the device attach reach the caller aggregated.
        await service.AttachToDeviceProgram(this, token).WithAggregatedExceptions();
    }

    ///<inheritdoc/>
    public void DetachFromDebugProgram()
    {
        if (GetServiceOfType(typeof(IDrawingOnlineDebuggingService)) is not IDrawingOnlineDebuggingService service)
        {
            throw new InvalidOperationException();
        }

        // Value shapes are only hidden, not removed; DisableOnlineDebuggingMode is what removes
        // them.
        service.DetachFromDeviceProgram();        
        HideAllValueShapesFromDocument(Document.ActiveLayer.Nodes.OfType<ShapeValue>());
        Refresh();
    }

    /// <inheritdoc />
    public Task<ProgramItem> CreateUserPrograms(CancellationToken cancellationToken)
    {
        // Stores the new compiler in _compiler, where CompilePrograms and
        // EnableOnlineDebuggingMode later use it. A document that is not a DrawingDocument throws
        // InvalidOperationException.
        _compiler = (Document as DrawingDocument)?.CreateCompiler(this, true) ?? throw new InvalidOperationException();
        return CreateUserProgramsAsync(_compiler, cancellationToken);
    }

    protected override async void OnKeyDown(KeyEventArgs e)
    {
        // Ctrl+C, Ctrl+V and Ctrl+M go to the presenter. Ctrl+C and Ctrl+M are awaited before the
        // base handler runs, because this handler is async void.
        if (e.Control)
        {
            switch (e.KeyCode)
            {
                //копирование
                case Keys.C:
                    await _drawingViewPresenter.CopyFromDocument(Selection, Document, _viewForm);
                    break;

                //вставка
                case Keys.V:
                    // The hyperlink command lets a paste message link to the device settings view.
                    var commands = new[]
                    {
                        new HyperLinkCommand("DeviceSettings", new ShowDeviceSettingsCommand(_viewForm))
                    };
                    var viewModel = new ProgressViewModel();
                    _drawingViewPresenter.PasteToDocument(Selection, Document, _viewForm, viewModel, commands);
                    break;

                // Создать макрос из выделенных объектов
                case Keys.M:
                    viewModel = new ProgressViewModel();
                    await _drawingViewPresenter.CreateMacroFromSelection(Selection, Document, _viewForm, viewModel, this);
                    break;
            }
        }

        // Delete asks the presenter first; if that check passes, the base handler performs the
        // removal.
        if (e.KeyCode == Keys.Delete)
        {
            try
            {
                // The presenter may refuse the removal with InvalidOperationException; the message
                // is shown and base.OnKeyDown is skipped.
                _drawingViewPresenter.BeforeRemovingElements(Selection.Nodes, Document);
            }
            catch (InvalidOperationException ex)
            {
                MessageBoxEx.Show(ex.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
                return;
            }
        }

        // Reached for every other key, and for Delete when the presenter allowed it.
        base.OnKeyDown(e);
    }

    /// <summary>
    /// Перед удалением элементов. Если среди них есть макросы, обновляет их макроописания.
    /// </summary>
    internal void BeforeRemovingElements(IList nodes)
    {
        _drawingViewPresenter.BeforeRemovingElements(nodes, Document);
    }

    /// <inheritdoc />
    public Task CopyFromDocument()
    {
        return _drawingViewPresenter.CopyFromDocument(Selection, Document, _viewForm);
    }

    /// <inheritdoc />
    public Task PasteToDocument()
    {
        // Same as the Ctrl+V path. The returned task is already completed once the presenter call
        // returns.
        var commands = new[]
        {
            new HyperLinkCommand("DeviceSettings", new ShowDeviceSettingsCommand(_viewForm))
        };
        var viewModel = new ProgressViewModel();
        _drawingViewPresenter.PasteToDocument(Selection, Document, _viewForm, viewModel, commands);
        return Task.FromResult(false);
    }

    /// <inheritdoc />
    public Task CreateMacroFromSelection()
    {
        var viewModel = new ProgressViewModel();
        return _drawingViewPresenter.CreateMacroFromSelection(Selection, Document, _viewForm, viewModel, this);
    }

    /// <summary>
    /// Обновление Property
    /// </summary>
    private void UpdatePropertyView(IObjectPropertyView? propertyView)
    {
        // A null view throws. In simulation nothing changes. Several selected nodes give the empty
        // placeholder; one node whose anchor is an Element shows that element; one non-element
        // changes nothing; no selection shows the view itself.
        if (propertyView == null)
        {
            throw new ArgumentNullException(nameof(propertyView));
        }

        if (_simulatorService.Value.Enabled)
        {
            return;
        }

        if (Selection.Nodes.Count > 0)
        {
            if (Selection.Nodes.Count > 1)
            {
                propertyView.SelectElement(EmptySelectableElement.Instance);
            }
            else if (Selection.AnchorNode is Element element)
            {
                propertyView.SelectElement(element);
            }
        }
        else
        {
            propertyView.SelectElement(this);
        }
    }

    public static void ChangeGridView(bool enabled, NDrawingView view)
    {
        // Grid snapping and visibility follow the flag. The fixed cell size is taken from the
        // document's grid steps only when enabling a DrawingDocument view; for example, steps 10
        // and 5 give cells 10 wide and 5 high.
        view.SuspendLayout();
        view.SnapManager.SnapTo.Grid = enabled;
        if (enabled && view.Document is DrawingDocument document)
        {
            view.Grid.FixedCellSize = new NSizeF(Convert.ToSingle(document.Property.StepGridHor.Value), Convert.ToSingle(document.Property.StepGridVer.Value));
        }

        view.Grid.Visible = enabled;
        view.ResumeLayout();
    }

    /// <summary>
    /// Событие изменения масштаба документа
    /// </summary>
    internal static void ChangeScaleValue(NComboBoxCommand comboScale)
    {
        // Reads the combo text as a percentage. For example, "150%" becomes "150", Zoom(1.5) is
        // applied, and the text is rewritten as "150%". The number is parsed with the current
        // culture.
        if (comboScale == null)
        {
            throw new ArgumentNullException(nameof(comboScale));
        }

        // Only a combo whose panel content is an NDrawingView is handled; otherwise the text is
        // left as typed.
        if (!(comboScale.GetPanelCommands().Content is NDrawingView drawingView))
        {
            return;
        }

        try
        {
            string s = comboScale.ControlText.TrimEnd('%');
            drawingView.Zoom(Convert.ToSingle(s) / 100f);
            comboScale.ControlText = s + "%";
        }
        catch (FormatException ex)
        {
            MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
            // Bad text such as "abc" restores the current zoom. For example, ScaleX 1.25 is shown
            // as "125%", and fractional percents are rounded by F0.
            comboScale.ControlText = string.Format(CultureInfo.CurrentCulture, "{0:F0}%", drawingView.ScaleX * 100f);
        }
        catch (OverflowException ex)
        {
            MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
            comboScale.ControlText = string.Format(CultureInfo.CurrentCulture, "{0:F0}%", drawingView.ScaleX * 100f);

        }
        catch (ArgumentException)
        {
            // ArgumentException from Zoom gets a resource message instead of the exception text;
            // the combo again shows the current scale.
            MessageBoxEx.Show(Resources.String42, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
            comboScale.ControlText = string.Format(CultureInfo.CurrentCulture, "{0:F0}%", drawingView.ScaleX * 100f);
        }
    }

    /// <summary>
    /// Обработка перемещения мыши
    /// </summary>
    /// <param name="e"></param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        // A right-button move enables and activates the pan tool only once the cursor leaves the
        // press point. For example, a press at (100,100) and a move event still at (100,100) does
        // nothing, while (101,100) starts panning.
        base.OnMouseMove(e);
        if (e.Button == MouseButtons.Right)
        {
            if (Equals(_panMousePoint, e.Location))
            {
                return;
            }
            var tool = Controller.Tools.GetToolByName(NDWFR.ToolPan);
            if (tool is { Enabled: false })
            {
                tool.Enabled = true;
                tool.Activate();
            }
        }
        else if (IsNonDebuggingMode())
        {
            // Outside simulation and debugging, the connector tool is enabled or disabled by the
            // port under the cursor, or by null when there is none.
            _toolConnector.EnableOrDisableByNearestPort(HitTestPort(new NPointF(e.Location)));
        }
    }

    protected override void OnDoubleClick(EventArgs e)
    {
        // Errors from base double-click handling are shown in a message box rather than escaping
        // the event. InvalidOperationException shows only its message; anything else shows the
        // full exception text.
        try
        {
            base.OnDoubleClick(e);
        }
        catch (InvalidOperationException exception)
        {
            MessageBoxEx.Show(exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
        }
        catch (Exception exception)
        {
            MessageBoxEx.Show(exception.ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
        }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        try
        {
            // Exceptions are reported with their base message. The right-button press point is
            // still recorded afterwards, so panning works even after a failed press.
            base.OnMouseDown(e);
        }
        catch (Exception exception)
        {
            MessageBoxEx.Show(exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
        }

        // нажатие правой кнопки активирует pan инструмент
        if (e.Button == MouseButtons.Right)
        {
            _panMousePoint = e.Location;
        }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        // Releasing the right button turns panning off and clears the press point. OnMouseDown
        // also ends panning if the pan tool disabled the context menu.
        base.OnMouseUp(e);
        if (e.Button == MouseButtons.Right)
        {
            var tool = Controller.Tools.GetToolByName(NDWFR.ToolPan);
            if (tool is { Enabled: true })
            {
                tool.Enabled = false;
                _panMousePoint = Point.Empty;
            }
        }

        // A left-button release clears the document's search results.
        if (e.Button == MouseButtons.Left)
        {
            // Сбрасываем результаты поиска
            var searchService = (SearchService)Document.GetServiceOfType(typeof(SearchService)) !;
            searchService.ClearResults();
        }
    }

    #region IDrawingView

    /// <inheritdoc />
    public IDocument GetDocument()
    {
        return (IDocument)Document;
    }

    /// <inheritdoc />
    public Task CompilePrograms(ProgramItem programItem, CancellationToken token)
        => Task.Run(() => _compiler.CompilePrograms(programItem, token), token);

    /// <inheritdoc />
    public void ShowPopupMessage(string message)
    {
        _viewForm.PopupNotifyService.ShowMessage(new ApplicationLayer.MessageItem(Brand.Current.AppTitle, message, null), true, OwenSystemImages.Exclamation);
    }

    #endregion IDrawingView

    #region NDiagramView

    /// <inheritdoc />
    IDocument IDocumentContainer.Document
    {
        get { return (IDocument)base.Document; }
    }

    #endregion NDiagramView

    #region IDomainView

    /// <inheritdoc />
    public void InitializeLibrary(Type typeLibraryDocument)
    {
        _componentLibraryFactory.InitializeLibrary(this, typeLibraryDocument);
    }

    /// <inheritdoc />
    public IEnumerable<ILibraryGroupDescriptor> GetLibraryGroupDescriptors()
    {
        // Always throws NotSupportedException.
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    public string Title => (Document as DrawingDocument)?.Title;

    /// <inheritdoc />
    public object GetSelectableElementProperty()
    {
        return (Document as DrawingDocument)?.Property;
    }

    #endregion IDomainView

    internal NPort HitTestPort(NPointF point)
    {
        // Hit-tests the document at the point with a port filter. It returns the first port found,
        // or null when nothing is hit.
        var listForTestPorts = HitTestDocument(point, new NPortTypeFilter(true, true));
        if (listForTestPorts.Count != 0)
        {
            return listForTestPorts.Cast<NPort>().ElementAtOrDefault(0);
        }
        return null;
    }

    private void RegisterServiceManager()
    {
        // The manager's references are updated to this view before it is installed and the
        // services are created.
        var manager = new ControlServiceManager();
        manager.UpdateReferences(this);
        ServiceManager = manager;
        CreateServices();
    }

    /// <summary>Инциализация привязки объектов</summary>
    /// <param name="manager">SnapManager</param>
    private static void InitializeSnapManager(NSnapManager manager)
    {
        // Also sets port snapping strength to 10; the mask value is kept as written.
        manager.SnapTo.Mask = (SnapTargetsMask)32;
        manager.SnapStrength.Ports = 10f;
    }

    private static (List<ServiceStatus> services, bool isModified) FreezeDocumentServices(NDocument document)
    {
        // ToList runs the service lookup and pausing now and stores the returned statuses. The
        // modified flag is saved alongside so it can be restored exactly.
        return (
            GetFrozenServices(document).PauseServices().ToList(),
            document.IsModified
            );
    }

    private static void DefrostDocumentServices(NDocument document, (List<ServiceStatus> services, bool isModified) documentState)
    {
        // A snapshot that was never taken equals the default tuple, so there is nothing to restore
        // and the document is left untouched.
        if (Equals(documentState, default((List<ServiceStatus>, bool))))
        {
            return;
        }

        document.IsModified = documentState.isModified;
        // The modified flag is restored first. The services are then looked up again in the same
        // fixed order, ModifiedService, HistoryManager and ConnectorPointsService, and given back
        // their saved statuses.
        GetFrozenServices(document).ResumeServices(documentState.services);
    }

    private static IEnumerable<INService> GetFrozenServices(INServiceProvider documentServiceProvider)
    {
        // An iterator that yields only the services the document actually has, always in this
        // order. Nothing is looked up until it is enumerated.
        var service = documentServiceProvider.GetServiceOfType(typeof(ModifiedService));
        if (service != null)
        {
            yield return service;
        }
        service = documentServiceProvider.GetServiceOfType(typeof(HistoryManager));
        if (service != null)
        {
            yield return service;
        }
        service = documentServiceProvider.GetServiceOfType(typeof(ConnectorPointsService));
        if (service != null)
        {
            yield return service;
        }
    }

    /// <summary>
    /// Any registered debugging service, started or not, counts as debugging. The simulation
    /// service counts only while its Status is Started.
    /// </summary>
    private bool IsNonDebuggingMode()
    {
        if (GetServiceOfType(typeof(IDrawingOnlineDebuggingService)) != null)
        {
            return false;
        }

        if (GetServiceOfType(typeof(DrawingSimulationService)) is { Status: ServiceStatus.Started })
        {
            return false;
        }
        return true;
    }

    #region Static

    private static async Task<ProgramItem> CreateUserProgramsAsync(BaseCompiler compiler, CancellationToken cancellationToken)
    {
        // The program is compiled into a throwaway memory stream, which is disposed after the
        // awaited compile finishes.
        using var memory = new MemoryStream();
        return await compiler.CompilingAsync(memory, false, cancellationToken, null);
    }

    private static void HideAllValueShapesFromDocument(IEnumerable<ShapeValue> shapes)
    {
        foreach (var item in shapes)
        {
            item.Visible = false;
        }
    }

    #endregion

    /// <summary>
    /// После открытия файла, новые элементы, инфу о класс состоянии.
    /// </summary>
    private void UpdateElementsWithoutDocumentModifications()
    {
        // Updates element visuals after load without marking the document changed. The modified
        // service, history and document events are paused during the update and restored in
        // finally, and the modified flag is reset. For example, an unmodified document stays
        // unmodified.
        var cache = (VisualyUpdateElementsService)this.GetServiceOfType(typeof(VisualyUpdateElementsService));

        var isModified = Document.IsModified;
        // PauseEx returns the previous status, or null when the document has no ModifiedService;
        // resuming is done only when a status was obtained.
        var modifiedStatus = (Document.GetServiceOfType(typeof(ModifiedService)) as ModifiedService)?.PauseEx();

        Document.HistoryService.Pause();
        ((DrawingDocument)Document).DetachFromEvents();
        try
        {
            cache.UpdateDocument((DrawingDocument)Document);
        }
        finally
        {
            if (modifiedStatus.HasValue)
            {
                ((ModifiedService?)Document.GetServiceOfType(typeof(ModifiedService)))?.ResumeEx(modifiedStatus.Value);
            }
            Document.HistoryService.Resume();
            ((DrawingDocument)Document).AttachToEvents();
            Document.IsModified = isModified;
        }
    }

    /// <summary>
    /// Прокручивает канвас к данному элементу.
    /// </summary>
    /// <param name="node">Элемент к которому надо прокрутить канвас.</param>
    internal Task ScrollCanvasToNode(NModel node)
        => _viewForm.Presenter.ScrollCanvasToNode(node);

    /// <summary>
    /// Показать сообщение.
    /// </summary>
    /// <param name="text">Текст сообщения.</param>
    /// <param name="buttons"><seealso cref="MessageBoxButtons"/>.</param>
    /// <param name="image">Иконка.</param>
    /// <param name="owner">Владелец окна.</param>
    /// <param name="hyperLinkProcessor">Обработчик ссылки.</param>
    /// <returns><seealso cref="DialogResult"/>.</returns>
    public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null)
        => MessageBoxEx.Show(text, Brand.Current.AppTitle, buttons, image, owner, hyperLinkProcessor);

    /// <summary>
    /// Показать информационное сообщение во всплывающем окне без знака восклицания.
    /// </summary>
    /// <param name="title">Заголовок.</param>
    /// <param name="message">Сообщение.</param>
    /// <param name="image">Иконка.</param>
    public void ShowNotification(string title, string message, System.Drawing.Image image)
    {
        var messageItem = new MessageItem(title, message, null);
        _viewForm.PopupNotifyService.ShowMessage(messageItem, true, image);
    }

    /// <summary>
    /// Отобразить сообщение об ошибке с подробной информацией.
    /// </summary>
    /// <param name="exception">Исключение.</param>
    /// <param name="owner">Владелец окна.</param>
    public void ShowErrorMessageWithDetails(Exception exception, IWin32Window? owner)
    {
        MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle, null, owner, OwenSystemImages.Exclamation);
    }

    /// <summary>
    /// Регистрирует переданные сервисы на переданные элементы.
    /// </summary>
    /// <param name="elementMouseActionService">Сервисы.</param>
    /// <param name="elements">Элементы.</param>
    private void RegisterMouseActionServiceToElements(IElementMouseActionService elementMouseActionService, IEnumerable<Element> elements)
    { 
        // Assigning mouse services to elements may touch them. The modified service is paused and
        // the IsModified value read here is written back afterwards, so registration never leaves
        // the document marked modified.
        var status = Document.GetServiceOfType(typeof(ModifiedService))?.PauseEx();
        var isModified = Document.IsModified;
        foreach (var element in elements)
        {
            elementMouseActionService.InitializeElement(element);
        }
        Document.IsModified = isModified;
        if (status != null)
        {
            Document.GetServiceOfType(typeof(ModifiedService))?.ResumeEx(status.Value);
        }
    }

    private async void UpdateOnlineDebugWindow(IDrawingOnlineDebuggingService debuggingService)
    {
        try
        {
            // Called from OnTransformationsChanged without awaiting. Cancellation from the refresh
            // is ignored, and only the first other inner exception is reported through the form.
            await debuggingService.UpdateCurrentCommandBlock(this, DebugWindowTimeout).WithAggregatedExceptions();
        }
        catch (AggregateException ex)
        {
            var exception = ex.Flatten().InnerExceptions.FirstOrDefault(item => item is not OperationCanceledException);
            if (exception != null)
            {
                _viewForm.SetErrorMessage(exception.ToString());
            }
        }
    }

    #endregion METHODS
}

/*
 * Acts as the main form's presenter for document tabs, simulation control, variable watch lists,
 * status panels, key files and message boxes. ShowDocumentEditor activates a tab that is already
 * open, or opens the macro through the serialization presenter and reports any collected warnings.
 * AddTabDocument wraps a drawing in a dock tab whose client comes from the drawing's own container
 * factory. It also sets up new drawings and hooks node-insertion handling, which is removed when
 * the tab is disposed. Simulation start, pause, step and stop calls are passed on to services and
 * the event aggregator. The presenter keeps two pieces of state: a cached updates button and a
 * flag that is set while a single simulator step runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommandProcessor;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using System.Windows.Forms;
using AQteck.MessageBox;
using ProgramRelayFBD.MVP;
using Owen.DeviceContainersVer2;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Entities.Commands;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.SchemeEditor;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Views;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

/// <summary>
/// Представитель, который обеспечивает взаимодействие между моделью и представлением
/// </summary>
public sealed partial class FormPresenter : BasePresenter<IFormView>, IConfigurationParameters, IPipeCommands, INotifyPropertyChanged, ISelectVariableService, IProjectSettingsFacade, IDeviceDescriptor, INetworkDevicesInfo, IProjectModifier, IShowingMessage, IMacroesLoader, IMainPresenter, ISchemeDocumentCollection, ISimulationController, IElementEditorPresenter, IDomainEventHandler<DeviceTargetWasDeployedEvent>, ILoadVisualizationModuleService
{
    /// <summary>
    /// Даем элементу фокус, чтобы он проиндицировал об активности
    /// </summary>
    /// <param name="control"> На котором мигает рамка. </param>
    /// <param name="other"> На котором меняется фокус, чтобы мигал включенный </param>
    internal async Task FlashControl(Control control, Control other)
    {
        // Focus begins and ends on control, with four 150 ms pauses (600 ms in all), so the frame
        // blinks twice and focus is left where it started.
        control.Focus();
        for (int i = 0; i < 2; ++i)
        {
            await Task.Delay(150);
            other.Focus();
            await Task.Delay(150);
            control.Focus();
        }
    }

    /// <summary>
    /// Each Fire helper uses a null-conditional invoke, so nothing happens when no handler is
    /// attached.
    /// </summary>
    private void FireUpdatesStatusPanelShowing() => UpdatesStatusPanelShowing?.Invoke(this, EventArgs.Empty);

    private void FireSimulatorTimeCycleChanged(uint timeCycle) => SimulatorTimeCycleChanged?.Invoke(this, timeCycle);

    private void FireDocumentAdded(NUIDocument document) => DocumentAdded?.Invoke(this, document);

    private void FireWatchPanelVisibleChanged() => WatchPanelVisibleChanged?.Invoke(this, EventArgs.Empty);

    internal ToolStripItem HitTestStatusPanel(Point mousePosition, IEnumerable<ToolStripItem> panels)
    {
        // Returns the first panel in enumeration order whose bounds contain the point, or null if
        // none does. The point must be in the same coordinates as ToolStripItem.Bounds, which are
        // relative to the owning strip.
        return panels.FirstOrDefault(item => item.Bounds.Contains(mousePosition));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Lets callers write OnPropertyChanged(() =&gt; Name) instead of the string literal "Name", so
    /// renaming the property also renames the event argument.
    /// </summary>
    private void OnPropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> action)
    {
        OnPropertyChanged(GetPropertyName(action));
    }

    private static string GetPropertyName<T>(System.Linq.Expressions.Expression<Func<T>> action)
    {
        // The cast only succeeds when the lambda body is a plain member access. A body such as a
        // method call throws InvalidCastException.
        var expression = (System.Linq.Expressions.MemberExpression)action.Body;
        return expression.Member.Name;
    }

    /// <summary>
    /// Показать редактор документа
    /// </summary>
    public async Task<NUIDocument> ShowDocumentEditor(Guid documentId, Action<string> failedCallback = null)
    {
        // The wait cursor is restored in finally even when opening the macro throws.
        Cursor.Current = Cursors.WaitCursor;
        try
        {
            // A document that is already open is only activated, so no warnings are collected and
            // failedCallback is never invoked on this path.
            NUIDocument document = FindAmongOpenedDocuments(documentId);
            if (document != null)
            {
                _view.DockManager.DocumentManager.ActiveDocument = document;
                return document;
            }

            // Clearing first means that only warnings raised while opening this macro are
            // reported. They are joined with "<br/>" for the callback, and the opened document is
            // returned even when warnings exist.
            WarningCollector.Clear();
            NUIDocument result = await _serializationPresenter.OpenMacroAsync(documentId, _view, _importComponentToProjectService).WithAggregatedExceptions();
            string warnings = WarningCollector.Get("<br/>");
            if (!string.IsNullOrEmpty(warnings))
                failedCallback?.Invoke(warnings);
            return result;
        }
        finally
        {
            Cursor.Current = Cursors.Default;
        }
    }

    public void AddTabOfProjectDocument(DrawingDocument document, string nameDocument, bool isNewDocument)
    {
        var unsubscribers = new List<IDisposable>();
        // The ST context handler is registered only for devices that satisfy the ST specification.
        // Its unregistration is tied to disposal of the tab's client, so the handler lives exactly
        // as long as the tab.
        if (StSupportedSpecification.Instance.IsSatisfied(document.DeviceDescription))
        {
            unsubscribers.Add(_eventAggregator.RegisterHandler(new StContextEventHandler(_stFunctionRepository, _view.LibraryPresenter, this)));
        }
        // Project tabs differ from macro tabs only by the ST handler registrations above, which
        // are disposed together with the tab client.
        var doc = AddTabDocument(document, nameDocument, isNewDocument);
        ((NUIDocument)doc).Client.Disposed += (_, _) => unsubscribers.ForEach(item => item.Dispose());
    }

    public void ShowDocumentByFunctionId(Guid functionId)
    {
        // SingleOrDefault expects at most one open function editor per FunctionId and throws if it
        // finds two.
        NUIDocument doc = _view.DockManager.DocumentManager.Documents.SingleOrDefault(doc => doc.Client is FunctionEditorAdapter editor && ((Document)editor.Document).FunctionId == functionId);
        if (doc != null)
        {
            _view.DockManager.DocumentManager.ActiveDocument = doc;
            return;
        }

        // When no editor is open, the service opens one. A missing function and a contract breach
        // become exclamation boxes, the latter showing its base exception's message.
        // InvalidOperationException gets a details dialog, and other exceptions propagate.
        var editFunctionService = new EditFunctionService(_stContextProcessor, this, _stFunctionRepository);
        try
        {
            editFunctionService.EditByFunctionId(functionId);
        }
        catch (FunctionNotFoundException exception)
        {
            ShowMessage(exception.Message, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
        }
        catch (ContractException exception)
        {
            ShowMessage(exception.GetBaseException().Message, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
        }
        catch (InvalidOperationException exception)
        {
            ShowErrorMessageWithDetails(exception);
        }
    }

    public NUIDocument AddTabOfMacroDocument(DrawingDocument document, string nameDocument, bool isNewDocument)
    {
        return AddTabDocument(document, nameDocument, isNewDocument);
    }

    private NUIDocument AddTabDocument(DrawingDocument document, string nameDocument, bool isNewDocument)
    {
        // The tab client is built by the drawing's own container factory, which receives this
        // presenter and the shared repositories and services.
        var nuiDocument = new NUIDocument(nameDocument)
        {
            Client = document.ContainerFactory.Create(document, this, _debuggingSettings, _eventAggregator,
                _simulationVariableRepo, _compilerFactoryResolver, _projectSettingsModelRepo, _drawingDocumentRepo, _clipboardTool, _deviceTargetRepo)
        };

        // DocumentAdded is raised before a new drawing is initialized and before the
        // node-insertion subscription exists.
        FireDocumentAdded(nuiDocument);

        // Only new drawings are reset to 1:1 scale and given their inputs and outputs inside
        // BeginInit/EndInit. If CreateInputsOutputs fails, only a message is shown, and sizing and
        // EndInit still run so the document leaves its init state.
        if (isNewDocument)
        {
            foreach (var drawingView in document.Views.OfType<NDrawingView>())
            {
                drawingView.ScaleX = 1f;
                drawingView.ScaleY = 1f;
            }

            document.BeginInit();
            try
            {
                document.CreateInputsOutputs();
            }
            catch (InvalidOperationException ex)
            {
                ShowMessage(ex.Message, MessageBoxButtons.OK, OwenSystemImages.Error);
            }

            // Resizes the drawing to its content, starting from its current width and a height of
            // 100, with zero margins.
            document.SizeToContent(new NSizeF(document.Width, 100), new NMargins(0));
            document.EndInit();
        }

        // The handler is detached when the dock tab is disposed, so a closed tab no longer routes
        // insertions to this presenter.
        document.EventSinkService.NodeInserted += OnDocumentEventSinkServiceNodeInserted;
        nuiDocument.Disposed += (_, _) => document.EventSinkService.NodeInserted -= OnDocumentEventSinkServiceNodeInserted;
        return nuiDocument;
    }

    /// <summary>
    /// Declared async void because it is an event handler. Only children inserted into a layer
    /// whose root is a DrawingDocument are passed on for element initialization.
    /// </summary>
    private async void OnDocumentEventSinkServiceNodeInserted(NChildNodeEventArgs e)
    {
        if (e.Node is not NLayer { RootNode: DrawingDocument doc })
            return;
        await doc.HandleNodeInsertedEvent(e.Child, _initializeElementService).WithAggregatedExceptions();
    }

    /// <summary>
    /// Создает представление для списка наблюдения за переменными.
    /// </summary>
    /// <param name="drawingView"> Текущее представление </param>
    /// <returns>Созданное представление </returns>
    internal Control CreateVariablesWatchView(DrawingView drawingView)
    {
        if (drawingView is null)
            throw new ArgumentNullException(nameof(drawingView));

        // If the drawing view has no DrawingSimulationService, the view receives a null view model
        // here.
        return new VariablesWatchView(((DrawingSimulationService)drawingView.GetServiceOfType(typeof(DrawingSimulationService)))?.WatchViewModel, CreateWatchListColumns())
        {
            Dock = DockStyle.Fill
        };
    }

    /// <summary>
    /// An iterator, so new column objects are created on each enumeration. The three columns bind
    /// to the InfoVariable, Value and VariableType properties of the rows.
    /// </summary>
    private IEnumerable<DataGridViewColumn> CreateWatchListColumns()
    {
        yield return new VariableDescriptorColumn(new LabelButtonEditingPresenterFactory(this, new TablePagesFactoryFromWatchList(this, _projectSettingsModelRepo)))
        {
            Name = Resources.String170,
            DataPropertyName = "InfoVariable",
            SortMode = DataGridViewColumnSortMode.Automatic,
            CellTemplate = new VariableDescriptorCell()
        };

        yield return new DataGridViewTextBoxColumn
        {
            Name = Resources.ValueString,
            SortMode = DataGridViewColumnSortMode.Automatic,
            DataPropertyName = "Value"
        };

        yield return new DataGridViewTextBoxColumn
        {
            Name = Resources.String195,
            SortMode = DataGridViewColumnSortMode.Automatic,
            DataPropertyName = "VariableType"
        };
    }

    internal void ChangeCurrentVariablesWatch(NDockingPanel watchPanel)
    {
        // Missing or disposed panels are ignored, so calls made during shutdown do nothing.
        if (watchPanel is null || watchPanel.IsDisposed)
            return;

        // Falls back to EmptyVariablesWatchViewModel when the current view is not a service
        // provider or has no simulation service, so the watch view is never handed null on this
        // path.
        var drawingSimulationService = (CurrentDocumentView as INServiceProvider)?.GetServiceOfType(typeof(DrawingSimulationService)) as DrawingSimulationService;
        IVariablesWatchViewModel vm = drawingSimulationService == null
                    ? EmptyVariablesWatchViewModel.Instance
                    : drawingSimulationService.WatchViewModel;
        // Searches all nested children. SingleOrDefault throws if the panel holds more than one
        // watch view.
        var view = watchPanel.Controls.GetAllChildren().OfType<VariablesWatchView>().SingleOrDefault();
        view?.SetViewModel(vm);
    }

    internal IDisposable CreateWaitCursor()
    {
        return _addOnsInstallerFacade.CreateWaitCursor();
    }

    internal void ShowVariablesTable(DrawingDocument drawing, string textNullablePage)
    {
        ConfigVariablesViewModel variablesViewConfiguration = _sessionConfiguration.VariablesViewConfiguration;
        // The pages are materialized once so that the same instances are shown and then disposed
        // in finally.
        var pages = new DefaultTablePagesFactory(this, _projectSettingsModelRepo).Create(drawing).ToList();
        VariableInfoManager variableInfoManager = drawing.ManagerInfoVariables;
        var extensionPanelPresenter = new ExtensionPanelPresenter(new ValidateTextByCodePageService(_currentDeviceDescription.CodePage));
        using var manager = CreateManagerVariablesPresenter(pages, null, textNullablePage, variableInfoManager, extensionPanelPresenter);
        IRemoteVariableModelRepository remoteVariableModelRepo = new RemoteVariableModelRepository(_projectSettingsModelRepo);
        // ToList forces every registration in the three lazy Concat sequences to happen exactly
        // once, and before Show. This keeps handler registration and unregistration paired.
        List<IDisposable> unsubscribers = ManagerVariablesPresenterEventHandlerRegistration(manager, remoteVariableModelRepo)
            .Concat(RegisterVariableChangeHandlers(drawing))
            .Concat(RegisterTablesLinkageOn(drawing))
            .ToList();
        try
        {
            _showVariablesManager.Show(manager, _variableReferenceService, variablesViewConfiguration, _view.Window);
        }
        finally
        {
            // After Show returns, pages and handler registrations are disposed first, and the
            // manager presenter is disposed afterwards by its using declaration.
            pages.ForEach(item => item.Dispose());
            unsubscribers.ForEach(item => item.Dispose());
        }
    }

    internal NCommand CreateWatchPanelCommand()
    {
        // Builds a toolbar command that starts a new group, with the watch-panel tooltip and a
        // 24-pixel image. Its click is handled by OnWatchPanelCommandClick.
        var item = new NCommand(new NCommandProperties
        {
            BeginGroup = true,
            TooltipText = Resources.WatchPanelTitle,
        })
        {
            Properties =
            {
                ImageInfo =
                {
                    Image = Resources.Watch_24
                }
            }
        };
        item.Click += OnWatchPanelCommandClick;
        return item;
    }

    internal async Task SwitchSimulationMode(Form1 form)
    {
        // The scope returned by StartToSimulateStFunctionComponents stays open until the awaited
        // mode switch finishes, and it is disposed even if the switch throws.
        using var @_ = StartToSimulateStFunctionComponents();
        await MainFormState.HandleSwitchModeSimulator(form).WithAggregatedExceptions();
    }

    internal void StartSimulation(IDocumentContainer documentContainer)
    {
        // documentContainer is passed with an as-cast, so a container that is not an
        // INServiceProvider reaches the service as null.
        new StartRuntimeModeService(_eventAggregator).Start(documentContainer as INServiceProvider);
    }

    internal void PauseSimulation(IDocumentContainer documentContainer)
    {
        new SwitchToStepByStepMode(_eventAggregator).Switch(documentContainer as INServiceProvider);
    }

    internal async Task StopSimulation(IDocumentContainer documentContainer)
    {
        // Only a DrawingView can be reset. Any other container throws InvalidOperationException.
        if (documentContainer is not DrawingView view)
            throw new InvalidOperationException();

        // As in SwitchSimulationMode, ST function components stay in simulation for the whole
        // awaited reset.
        using var @_ = StartToSimulateStFunctionComponents();
        await view.ResetSimulator(_view).WithAggregatedExceptions();
    }

    /// <summary>
    /// Выполняет только один шаг симуляции, переключает видимость полей симулятора
    /// </summary>
    internal async Task RunOneSimulationStepOnly(DrawingSimulationService simulatorService)
    {
        if (simulatorService == null)
            throw new ArgumentNullException(nameof(simulatorService));

        // The flag is set only for the duration of one awaited step and is cleared in finally even
        // when the step throws.
        _isExecutingSimulatorStep = true;
        try
        {
            await simulatorService.RunSimulateStep().WithAggregatedExceptions();
        }
        finally
        {
            _isExecutingSimulatorStep = false;
        }
    }

    /// <summary>
    /// Открытие настроек порта ввода-вывода устройства
    /// </summary>
    /// <param name="device">устройство ввода-вывода</param>
    /// <param name="owner">Родитель порта ввода-вывода</param>
    internal DialogResult ShowPortSettings(Device device, IWin32Window owner)
    {
        // The dialog is disposed when it closes, and its result is returned.
        using var portSettings = new SettingSerialPort(device);
        return portSettings.ShowDialog(owner);
    }

    internal NButton GetUpdatesStatusPanel(IShowApplicationUpdatesView showApplicationUpdates, IWin32Window owner)
    {
        // Created once and cached. Later calls return the same button, whose click handler keeps
        // the showApplicationUpdates and owner from the first call.
        if (_updatesStatusPanel == null)
        {
            // The icon handle from Updater_16 is converted back to a bitmap to serve as the button
            // image.
            _updatesStatusPanel = new NButton
            {
                Image = Icon.FromHandle(Resources.Updater_16.GetHicon()).ToBitmap(),
                ImageAlign = System.Drawing.ContentAlignment.MiddleCenter,
                Dock = DockStyle.Fill,
                Margin = new Padding(0),
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                ButtonProperties =
                    {
                        TooltipInfo =  { ContentText = Resources.String667}
                    }
            };
            _updatesStatusPanel.MouseClick += (_, args) =>
            {
                // Only left clicks open the updates view.
                if (args.Button != MouseButtons.Left)
                    return;
                showApplicationUpdates.Show(owner);
            };
        }
        return _updatesStatusPanel;
    }

    internal bool IsStatusPanelClickable(Control panel, Dictionary<Control, ActionCommandEx> commands)
    {
        // The null check must come first because Dictionary.TryGetValue throws on a null key. A
        // panel is clickable only if it has a registered command that can currently execute.
        return panel != null && commands.TryGetValue(panel, out var value) && value.CanExecute();
    }

    internal async Task ScrollCanvasToNode (NModel node)
    {
        if (node == null)
            throw new ArgumentNullException(nameof(node));

        // Returns silently when the active view is not a drawing view or the node belongs to no
        // drawing.
        if (_view.GetActiveView() is not NDrawingView current)
            return;

        NDrawingDocument drawing = node.Drawing;
        if (drawing == null)
            return;

        NDrawingView target = drawing.GetMainView();
        // If the node lies in another drawing, its tab is activated or opened, with warnings shown
        // in a message box. The target then becomes that tab's main view.
        if (current != target)
        {
            NUIDocument panel = FindAmongOpenedDocuments(drawing.UniqueId);
            if (panel != null)
            {
                _view.DockManager.DocumentManager.ActiveDocument = panel;
            }
            else
            {
                panel = await ShowDocumentEditor(drawing.UniqueId,
                    message => MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation,_view.Window));
            }
            target = (NDrawingView)((IViewPanel)panel.Client).GetMainView();
        }
        // A tab without a main view throws InvalidOperationException.
        if (target == null)
            throw new InvalidOperationException();
        try
        {
            target.Cursor = Cursors.WaitCursor;
            target.ScrollClientRectangleToNode(node.UniqueId);
        }
        catch (ElementNotFoundException)
        {   // такое может быть, когда пользователь вставил новый элемент на схему, перешел по поиску на компонент, где есть перекрестные ссылки, а потом вернулся на эту схему, которую он изменил (вставка нового элемента)
            // A missing element is reported as a message only when the drawing has unsaved
            // changes. Otherwise the exception is rethrown with its original stack, and the cursor
            // is restored in finally in both cases.
            if (target.Document.IsModified)
                MessageBoxEx.Show(string.Format(Resources.ScrollingToModifiedElementFailed, node, ((Macro)target.Document).DocumentName), Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, _view.Window);
            else
                throw;
        }
        finally
        {
            target.Cursor = Cursors.Default;
        }
    }

    internal NUIDocument FindAmongOpenedDocuments(Guid documentId)
    {
        return _view.DockManager.DocumentManager.Documents.FindAmongOpenedDocuments(documentId);
    }

    internal IEnumerable<IDocument> FindAmongOpenedDocuments(Func<IDocument, bool> filter)
    {
        // Tabs whose client is not an IViewPanel or has no main view yield null in the sequence,
        // so the filter must accept null.
        IEnumerable<IDocument> documents = _view.DockManager.DocumentManager.Documents.Select(doc => (doc.Client as IViewPanel)?.GetMainView()?.Document);
        return documents.Where(filter);
    }

    /// <summary>
    /// Выполняет команду закрытия редактора для макроса, расположенного по указанному идентификатору
    /// </summary>
    /// <param name="documentId"> Уникальный документа </param>
    internal void CloseMacroDocument(Guid documentId)
    {
        // Matches the first tab whose main view shows a Macro with the given UniqueId. Activating
        // it first makes CloseActiveDocument close that tab. If no tab matches, nothing happens.
        NUIDocument document = _view.DockManager.DocumentManager.Documents
            .Where(item => item.Client is IViewPanel panel &&
                           panel.GetMainView()?.Document is Macro macro &&
                           object.Equals(macro.UniqueId, documentId))
            .FirstOrDefault();
        if (document == null)
            return;
        _view.DockManager.DocumentManager.ActiveDocument = document;
        _view.DockManager.DocumentManager.CloseActiveDocument();
    }

    internal async Task<IList<NCommand>> GetAddOnsCommand()
    {
        IList<NCommand> result = await GetAddOnCommands(_view.Window).WithAggregatedExceptions();
        // An empty command list is returned as null, so callers must check for null. Otherwise the
        // first command starts a new menu group.
        if (result.Count == 0)
            return null;
        result[0].Properties.BeginGroup = true;
        return result;
    }

    /// <summary>
    /// Получить имя файла с ключом защиты программы от копирования
    /// </summary>
    public string GetProgramKeyFileName()
    {
        var document = _view.GetProjectDocument();
        // Without a project document there is no key file name, so InvalidOperationException is
        // thrown.
        if (document == null)
            throw new InvalidOperationException();
        return document.ProtectKeyFileName;
    }

    /// <summary>
    /// Получение числового значения ключа защиты программы от копирования
    /// </summary>
    /// <param name="keyFileName">Имя файла в котором содержится числовое значение</param>
    public uint GetProgramKeyValueFromFile(string keyFileName)
    {
        // Null or empty names are rejected. A name such as "abc" is looked up as abc.olkey under
        // ProjectKeysPath.
        if (string.IsNullOrEmpty(keyFileName))
            throw new InvalidOperationException(Resources.KeyFileNotDefined);

        string fileName = Path.Combine(Brand.Current.ProjectKeysPath, keyFileName + ".olkey");
        if (!File.Exists(fileName))
            throw new KeyFileNotFoundException(string.Format(Resources.KeyFileNotFound, fileName));
        using var reader = new BinaryReader(File.OpenRead(fileName));
        // BinaryReader reads the first four bytes as a little-endian UInt32. Any further bytes are
        // ignored, and a file shorter than four bytes throws EndOfStreamException.
        uint keyValue = reader.ReadUInt32();
        return keyValue;
    }

    /// <summary>
    /// Получение описания устройства
    /// </summary>
    /// <returns> Возвращает описание устройства. </returns>
    public DeviceDescription GetDeviceDescription()
    {
        return _currentDeviceDescription;
    }

    internal string CreateKeyFile(IWin32Window owner)
    {
        var viewModel = new KeyFileViewModel();
        using var view = new KeyFileView(viewModel);
        view.ShowDialog(owner);
        // Returns the view model's KeyFileName after the dialog closes, whatever the dialog result
        // was.
        return viewModel.KeyFileName;
    }

    public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image,IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null)
    {
        // Messages are owned by the main window unless an owner is given, and always carry the
        // application title.
        return MessageBoxEx.Show(text, Brand.Current.AppTitle, buttons, image, owner ?? _view.Window, hyperLinkProcessor);
    }

    public void ShowNotification(string title, string message, Image image)
    {
        var notification = new MessageItem(title, message, null);
        _view.PopupNotifyService.ShowMessage(notification, true, image);
    }

    /// <summary>
    /// Показать сообщение об ошибке с возможностью перейти к деталям.
    /// </summary>
    /// <param name="exception">Ошибка</param>
    public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null)
    {
        // Uses the exclamation image and falls back to the main window as owner.
        MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle, null, owner ?? _view.Window, OwenSystemImages.Exclamation);
    }

    internal void UpdateUserProgram()
    {
        // Only marks the user program on the view as needing an update.
        _view.SetNeedUpdateProgram();
    }

    internal void ShowProjectProperties()
    {
        // The property pages from CreatePages are handed to the presenter, and the view is
        // disposed when the modal dialog closes.
        var presenter = new ProjectPropertiesPresenter(CreatePages());
        using var view = new ProjectPropertiesView(presenter);
        view.ShowDialog(_view.Window);
    }
}

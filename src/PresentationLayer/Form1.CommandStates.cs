/*
 * Part of the main form that decides which menu commands are enabled, wires several status-bar and
 * form event handlers, builds the project-opening pipeline and reports errors raised while
 * programming the device. DoCheckProgramming works out a set of shared flags from the active view,
 * its document, the presenter's form state and the connected device description, then yields each
 * command context paired with its enabled state. CreateProcessor nests the opening processors,
 * from closing all documents on the outside to JSON deserialization on the inside. Opening a
 * project from the command line resumes on the UI synchronization context, so the command panel is
 * rebuilt on the form's thread. HandleProgrammingException returns true for every exception,
 * either staying silent or reporting it.
 */
namespace ProgramRelayFBD.PresentationLayer;

#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO.Compression;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Ninject;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Entities.Commands;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.PresentationLayer.Views;
using ProgramRelayFBD.Properties;
using ProgramRelayFbd.Messages;

using IDocument = Owen.ExternalInterfaces.Interfaces.IDocument;

/// <summary>
/// Главное окно программы
/// </summary>
public partial class Form1 : NForm, ILibraryView, IFormView, IWindow,
    IModifiedEventHandler, IDockManagerContainer, IStatusBarOwner,
    IObjectPropertyView, IUpdateUserProgramService, ISerializationView, IManagerHelloWindow,
    IProgress<Tuple<int, object>>, IDeviceDescriptor
{
    /// <summary>
    /// Yields the macro and ST function commands lazily, so CreateCommand runs again each time the
    /// sequence is enumerated.
    /// </summary>
    private IEnumerable<NCommand> GetExperimentalCommands()
    {
        yield return menuNewMacro.CreateCommand();
        yield return _createStFunctionCommandContext.CreateCommand();
    }

    private static bool IsMainView(NView item)
    {
        // Uses invariant-culture rules, so the user's locale cannot change whether a view is
        // recognised as the main view.
        return string.Equals(item.Name, Resources.MainView, StringComparison.InvariantCulture);
    }

    private static bool IsConnector(NStyleableElement key)
    {
        return key is Connector;
    }

    /// <summary>
    /// The changed collection is not inspected; any change simply rebuilds the whole toolbar.
    /// </summary>
    private void OnCommandsCollectionChanged(Managers.CommandCollection obj)
    {
        UpdateToolbar();
    }

    /// <summary>
    /// Each field is used directly, so every one of them must already be assigned or a
    /// NullReferenceException stops the remaining releases.
    /// </summary>
    private void DisposeResources()
    {
        _device.Dispose();
        _eventInterval.Close();

        dockManager.Dispose();

        _presenterLibrary.Dispose();
        _watchPanel.Dispose();
        _variablesPanel.Dispose();
        _panelCommandsController.Dispose();
        _watchPanelCommand.Dispose();
    }

    private void UpdateStatusPanelPort(object? sender, EventArgs e)
    {
        // The status text is re-read from the device on each event rather than cached.
        statusPanelPort.Text = _device.GetConnectionName();
    }

    private void UpdateStatusPanelUpdates(object? sender, EventArgs e)
    {
        OnShowUpdatesStatusPanel();
    }

    /// <summary>
    /// The value is formatted with the invariant culture, so 20 becomes "20" under any locale; the
    /// combo text is written only when it differs, so an unchanged value does not reassign the
    /// control.
    /// </summary>
    private void OnCycleTimeChanged(object o, uint value)
    {
        var convertValue = value.ToString(CultureInfo.InvariantCulture);
        if (!string.Equals(convertValue, comboCycleMs.ControlText, StringComparison.InvariantCulture))
        {
            comboCycleMs.ControlText = convertValue;
        }
    }

    /// <summary>
    /// Едитор, если открывается document то добавим его
    /// </summary>
    /// <param name="o"> </param>
    /// <param name="document"> </param>
    private void Form1_DocumentChanged(object? o, NUIDocument document)
    {
        // Painting is suspended while the document is added, and ResumePainting(true) then redraws
        // once.
        dockManager.SuspendPainting();

        // The property panel becomes usable once a document is shown; the check skips the
        // assignment when it is already enabled.
        if (!panelProperty.Enabled) panelProperty.Enabled = true;
        dockManager.DocumentManager.AddDocument(document);

        dockManager.ResumePainting(true);
    }

    private void WatchPanel_VisibleChanged(object sender, PanelEventArgs e)
    {
        // The event arguments are ignored: any visibility change marks the watch panel hidden and
        // clears its docking-panel controls.
        _presenter.WatchPanelVisible = false;
        _presenter.MainFrameFacade.ClearControlCollectionDockingPanel(_watchPanel);
    }

    private void UpdateResetMenuItem(ToolStripMenuItem menuItem)
    {
        // With no selected grid item, or an item without a descriptor, the method returns and
        // Enabled keeps its previous value.
        var descriptor = propertyGrid.SelectedGridItem?.PropertyDescriptor;
        if (descriptor == null)
        {
            return;
        }

        menuItem.Enabled = descriptor.CanResetValue(propertyGrid.SelectedObject);
    }

    /// <summary>
    /// Builds the open pipeline from outside in: closing documents, backup with CopyFileService,
    /// reformatting with IndexFileNameIfNeededService, opening, deserialization, and JSON-format
    /// opening innermost; drawingDocumentRepo is passed to both inner stages.
    /// </summary>
    private IOpenProjectCommandProcessor<OpenProjectCommand> CreateProcessor(
        DrawingDocumentRepository drawingDocumentRepo,
        FunctionRepository stFunctionRepository,
        IProjectSettingsModelRepository projectSettingsModelRepo
    )
    {
        // Процессор открытия файла проекта с необходимыми аргументами
        return new CloseAllDocumentsProcessor(
            this,
            new BackupProjectCommandProcessor(
                new ReformatProjectProcessor(
                    this,
                    new OpenProjectProcessor(
                        this,
                        _importComponentToProjectService,
                        new DeserializeProjectCommandProcessor(
                            new OpenJsonFormatProjectProcessor(
                                this,
                                drawingDocumentRepo,
                                _device, _presenterLibrary,
                                _initializeElementService,
                                new DeployMainDeviceTargetService(_deviceTargetRepo)
                            ),
                            drawingDocumentRepo, this,
                            stFunctionRepository,
                            _stContextProcessorProxy,
                            projectSettingsModelRepo,
                            null
                        )
                    ),
                    new IndexFileNameIfNeededService()
                ),
                new CopyFileService()
            )
        );
    }

    /// <summary>
    /// TaskScheduler.FromCurrentSynchronizationContext captures the caller's context, so this must
    /// be called on the UI thread; with default options the continuation runs whether opening
    /// succeeded, faulted or was cancelled.
    /// </summary>
    private async Task OpenCommandLineProjectAsync(CommandLineParser commandLineParser)
    {
        var errorStreamOut = new DefaultErrorStreamOut(this);
        await _serializationPresenter.OpenFileProjectAsync(commandLineParser.FileName, errorStreamOut)
            .ContinueWith(
                OnCommandLineProjectOpened,
                TaskScheduler.FromCurrentSynchronizationContext()
            )
            .WithAggregatedExceptions();
    }

    /// <summary>
    /// The task's result is not examined; the program is flagged for update and the panel commands
    /// are replaced with a freshly created set.
    /// </summary>
    private void OnCommandLineProjectOpened(Task<IDocument> task)
    {
        SetNeedUpdateProgram();
        _panelCommandsController.ReplaceCommands(viewCommand.Commands, CreatePanelCommands());
    }

    /// <summary>
    /// All work happens synchronously under a wait cursor: the dialog is shown modally, and an
    /// already completed task holding false is returned afterwards.
    /// </summary>
    private Task CheckUpdatesAsync()
    {
        using (var wc = new WaitCursor(this))
        {
            _helloFormPresenter.SetTextAction(Resources.String254);

            using (var infoForm = new InfoOfNewVersionForm(true, _helloFormPresenter))
            {
                infoForm.ShowDialog(this);
            }

            return Task.FromResult(false);
        }
    }

    /// <summary>
    /// Being async void, this method is the last place exceptions from pipe creation can be caught;
    /// each one is shown as the base exception's full text, including its stack trace.
    /// </summary>
    private async void CreateNamedPipe(string pipeName)
    {
        try
        {
            await _presenter.CreateNamedPipeAsync(pipeName);
        }
        catch (Exception exc)
        {
            MessageBoxEx.Show(
                exc.GetBaseException().ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK,
                OwenSystemImages.Exclamation, this, null
            );
        }
    }

    private void statusPanelSimulator_MouseMove(object sender, MouseEventArgs e)
    {
        ChangeStatusBarCursor(panelTimeSimulator);
    }

    private void ShowHelloForm()
    {
        // Shown modally with no owner and disposed once it closes.
        using (var about = new HelloForm(_helloFormPresenter))
        {
            about.ShowDialog();
        }
    }

    /// <summary>
    /// As an iterator, none of the flags are computed until the first item is requested; every pair
    /// reflects the state at that moment.
    /// </summary>
    private IEnumerable<(NCommandContext Command, bool IsEnabled)> DoCheckProgramming()
    {
        var documentContainer = GetActiveView();
        var isCanSaveVisible = documentContainer != null;
        // document is null whenever no view is active, and the later document! uses sit only
        // behind isCanSaveVisible checks.
        var document = isCanSaveVisible ? documentContainer!.Document : null;

        var isValidityProgramme = isCanSaveVisible && document is DrawingDocument;
        // True only when GetLayerOrderExecution returns null for the document; this then gates
        // every command that depends on isActiveEnabledData.
        var isViewCommandVisible = DrawingDocument.GetLayerOrderExecution(document) == null;

        // & binds tighter than &&, so this is (isCanSaveVisible & isViewCommandVisible) && state
        // check. With no active view the result is false whatever the other flags are.
        var isActiveEnabledData = isCanSaveVisible & isViewCommandVisible &&
            _presenter.MainFormState is DefaultMainFormState;

        var isConnectedDescriptionVisible = _connectedDescription != null;

        var isCanSaveMacros = isCanSaveVisible && document is Macro;

        var isProgramming = _presenter.IsProgramming;

        // Short-circuiting means document! is read only when a view is active.
        var isStVisible = isCanSaveVisible &&
            ProjectDocumentTypeSpecification.Instance.IsSatisfied(document!.GetType());

        // False when there is no device description; otherwise true if at least one storage is of
        // type Variable.
        var isAnalog = _presenter.GetDeviceDescription() is { } desc &&
            desc.Architecture.StorageDescriptions.Any(item => item.StorageType == StorageType.Variable);

        var isOnlineMode = _presenter.MainFormState is OnlineDebuggingMainFormState;

        // New, Open and Open Recent stay available when no view is open, so a project can always
        // be started or loaded.
        yield return (
            menuNew,
            !isCanSaveVisible ||
                isActiveEnabledData
        );
        yield return (
            menuOpen,
            !isCanSaveVisible ||
                isActiveEnabledData
        );
        yield return (
            menuOpenRecent,
            !isCanSaveVisible ||
                isActiveEnabledData
        );
        yield return (
            menuReNumber,
            isValidityProgramme &&
                isActiveEnabledData);
        yield return (
            menuModeSimulator,
            isValidityProgramme &&
                !isOnlineMode);
        yield return (
            projectPropertiesContext,
            isCanSaveVisible);
        yield return (
            menuInformation,
            isCanSaveVisible &&
                !isOnlineMode);
        yield return (
            menuTableVariables,
            isActiveEnabledData &
                isValidityProgramme);
        yield return (
            menuSave,
            isActiveEnabledData);
        yield return (
            menuSaveAs,
            isActiveEnabledData);
        yield return (
            menuNewMacro,
            isActiveEnabledData);
        yield return (
            menuCreateText,
            isValidityProgramme &&
                isActiveEnabledData);
        yield return (
            menuCreateVariableOut,
            isValidityProgramme &&
                isActiveEnabledData);
        yield return (
            menuCreateVariableIn,
            isValidityProgramme &&
                isActiveEnabledData);
        yield return (
            menuCreateConstant,
            isValidityProgramme &&
                isActiveEnabledData);
        yield return (
            menuCreateWriteToFB,
            isValidityProgramme &&
                isActiveEnabledData);
        yield return (
            menuReadFromFb,
            isValidityProgramme &&
                isActiveEnabledData);
        yield return (
            menuToBit,
            isValidityProgramme &&
                isActiveEnabledData);
        yield return (
            menuToInt,
            isValidityProgramme &&
                isActiveEnabledData);
        yield return (
            menuToFloat,
            isValidityProgramme &&
                isActiveEnabledData);
        yield return (
            menuPrint,
            isValidityProgramme &&
                isActiveEnabledData);
        yield return (
            menuFeedback,
            isValidityProgramme &&
                isActiveEnabledData);
        yield return (
            menuOrderExecution,
            isValidityProgramme &&
                isActiveEnabledData);
        // Online macros and macro import need a document type accepted by
        // ProjectDocumentTypeSpecification, plus active data editing.
        var isEnabledTypeDocument = isStVisible && isActiveEnabledData;
        yield return (
            menuOnlineMacroes,
            isEnabledTypeDocument);
        yield return (
            menuImportMacro,
            isEnabledTypeDocument);
        // Creating an ST function also needs a device description that satisfies
        // StSupportedSpecification.
        yield return (
            _createStFunctionCommandContext,
            isActiveEnabledData &&
                StSupportedSpecification.Instance.IsSatisfied(_presenter.GetDeviceDescription()));

        // Network reading and writing need a device with Variable storage and are disabled while a
        // macro document is active.
        yield return (
            menuCreateNetReading,
            isValidityProgramme &&
                isActiveEnabledData &&
                !isCanSaveMacros &&
                isAnalog);
        yield return (
            menuCreateNetWriting,
            isValidityProgramme &&
                isActiveEnabledData &&
                !isCanSaveMacros &
                isAnalog);
        // The null check comes first so CanSerialize is never asked about a missing document.
        yield return (
            menuSaveMacro,
            document != null &&
                isActiveEnabledData &&
                _serializationPresenter.CanSerialize(document));
        // ConnectedDescription is read only after the field check passes, through
        // short-circuiting.
        yield return (
            menuReadWriteTime,
            isConnectedDescriptionVisible &&
                ConnectedDescription.CanSetTime);
        // Evaluated as isCanSaveVisible && !isProgramming && (isConnectedDescriptionVisible &
        // isActiveEnabledData).
        yield return (
            menuCompiler,
            isCanSaveVisible &&
                !isProgramming &&
                isConnectedDescriptionVisible &
                isActiveEnabledData);
        // Firmware writing depends only on no programming being in progress and needs no open
        // document.
        yield return (
            menuWriteFirmware,
            !isProgramming);
        yield return (
            menuCalibration,
            isConnectedDescriptionVisible &&
                !isProgramming);
        yield return (
            menuNewConfig,
            isActiveEnabledData);
        yield return (
            menuFilterInput,
            isConnectedDescriptionVisible &&
                ConnectedDescription.CanFilterInput);
        yield return (
            menuExportMacro,
            isActiveEnabledData &&
                isCanSaveMacros);
        // Only IDrawingView containers provide copy, paste and simulator state; other views leave
        // this null.
        var controlSupportsCopyPaste = documentContainer as IDrawingView;
        yield return (
            menuCopy,
            controlSupportsCopyPaste != null &&
                isActiveEnabledData &&
                controlSupportsCopyPaste.IsCanCopy);
        yield return (
            menuPaste,
            controlSupportsCopyPaste != null &&
                isActiveEnabledData &&
                controlSupportsCopyPaste.IsCanPaste);

        // Comparing with true turns a null container into false for both simulator flags.
        var isEnabledTimerSimulator = controlSupportsCopyPaste?.IsEnabledTimerSimulator == true;
        var isSupportsFullSimulation = controlSupportsCopyPaste?.IsEnabledSimulator == true;
        // Example: with the timer simulator running, Start and Step are disabled, while Pause and
        // Stop are enabled if the programme is valid and full simulation is supported.
        yield return (
            menuStartSimulator,
            !isEnabledTimerSimulator &&
                isValidityProgramme &&
                isSupportsFullSimulation);
        yield return (
            menuPauseSimulator,
            isEnabledTimerSimulator && isValidityProgramme &&
                isSupportsFullSimulation);
        yield return (
            menuStopSimulator,
            isValidityProgramme &&
                isSupportsFullSimulation);
        // Stepping is also blocked while a previous simulator step is still executing.
        yield return (
            menuStepSimulator,
            !isEnabledTimerSimulator && !_presenter.IsExecutingSimulatorStep && isValidityProgramme &&
                isSupportsFullSimulation);

        // A missing container, document or history service yields null, which disables both Undo
        // and Redo.
        var history = documentContainer?.Document?.GetHistoryService();
        yield return (
            menuUndo,
            history is { } &&
                history.CanUndo() &&
                isActiveEnabledData);
        yield return (
            menuRedo,
            history is { } &&
                history.CanRedo() &&
                isActiveEnabledData);
    }

    /// <summary>
    /// The result is true on every path, so a caller never sees an exception left unhandled here.
    /// </summary>
    private bool HandleProgrammingException(
        Exception item,
        CancellationToken cancellationToken,
        BaseCompiler compiler
    )
    {
        // Once cancellation has been requested, any exception is swallowed without a message.
        if (cancellationToken.IsCancellationRequested)
        {
            return true;
        }

        switch (item)
        {
            // Disposed objects are ignored silently, with no status message.
            case ObjectDisposedException:
                return true;
            case CompilerException compilerException:
                // Compiler failures go to a new CompilerExceptionHandler together with the
                // compiler that raised them.
                new CompilerExceptionHandler(this).Handle(compilerException, compiler);
                return true;
            // Visualization compilation errors and missing key files show only their message text
            // in the status bar.
            case Owen.General.VisualizationCompilationException excVis:
                SetStatusMessage(excVis.Message, ProgramErrorSeverityStatus.Error, Resources.StatusAttention_16);
                return true;
            case KeyFileNotFoundException kf:
                SetStatusMessage(kf.Message, ProgramErrorSeverityStatus.Error, Resources.StatusAttention_16);
                return true;
            default:
                // Any other exception shows the base exception's full text, including its type and
                // stack trace.
                SetStatusMessage(item.GetBaseException().ToString(), ProgramErrorSeverityStatus.Error,
                    Resources.StatusAttention_16);
                return true;
        }
    }
}

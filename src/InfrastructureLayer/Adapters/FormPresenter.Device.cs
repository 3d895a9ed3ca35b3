/*
 * Device-side work of the main form presenter: it launches the calibration wizard, writes firmware
 * to connected or unresponsive devices, and writes the compiled user program. It also builds the
 * slot configuration from the project settings, toggles docking panels, caches the visualization
 * module, loads a project from persistent sections and loads device targets at startup. The
 * _isProgramming flag is raised while calibration or storing runs. _moduleVisualization holds one
 * cached module. _mapVersions is filled by LoadTargets and read by the select-firmware dialog and
 * the non-ContainersVer2 firmware repository. The firmware and version services are chosen by
 * device family and by the runtime type of the device object.
 */
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.PresentationLayer.Views;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

using AddOn.Messages;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.MVP;
using System.ComponentModel;
using System.Globalization;
using Presenters;
using Serialization;

public sealed partial class FormPresenter : BasePresenter<IFormView>,
    IConfigurationParameters,
    IPipeCommands,
    INotifyPropertyChanged,
    ISelectVariableService,
    IProjectSettingsFacade,
    IDeviceDescriptor,
    INetworkDevicesInfo,
    IProjectModifier,
    IShowingMessage,
    IMacroesLoader,
    IMainPresenter,
    ISchemeDocumentCollection,
    ISimulationController,
    IElementEditorPresenter,
    IDomainEventHandler<DeviceTargetWasDeployedEvent>,
    ILoadVisualizationModuleService
{
    /// <summary>
    /// Maps the description's calibration type to the wizard's first page. AdcDetails, AdcDetailsEx
    /// and PrmDetails share the PR200 selection view with different presenters. DatDetails and
    /// ModuleCalibrationWithDat share the DAT presenter but use different pages. Any other value,
    /// NotCalibration included, throws NotSupportedException; OnCalibratingDevice filters
    /// NotCalibration out before calling.
    /// </summary>
    private static IWizardPage CreateCalibrationEntryPage(DeviceDescription deviceDescription, Device device)
    {
        return deviceDescription.TypeCalibration switch
        {
            TypeCalibration.TableUsing => new Calibrating.PageSelect(deviceDescription, device),
            TypeCalibration.AdcDetails or TypeCalibration.AdcDetailsEx => new Calibrating.PR200.Views.ElementSelectionPage(
                new Calibrating.PR200.Presenters.ElementSelectionPresenter(new Calibrating.PR200.Models.CalibratingDataModel(deviceDescription), device), device),
            TypeCalibration.DatDetails => new ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters.ElementSelectionPage(device,
                new ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters.DatElementSelectionPresenter(
                    deviceDescription,
                    device,
                    new Calibrating.PR200.Models.CalibratingDataModel(deviceDescription))),
            TypeCalibration.PrmDetails => new Calibrating.PR200.Views.ElementSelectionPage(
                new Calibrating.PRMx3.PrmElementSelectionPresenter(
                    new Calibrating.PR200.Models.CalibratingDataModel(deviceDescription), device, deviceDescription.Name), device),
            TypeCalibration.ModuleCalibrationWithDat => new ProgramRelayFBD.PresentationLayer.Calibrating.ConductWithDat.ConductElementSelectionPage(device,
                deviceDescription, new ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters.DatElementSelectionPresenter(
                    deviceDescription,
                    device,
                    new Calibrating.PR200.Models.CalibratingDataModel(deviceDescription))),
            _ => throw new NotSupportedException(),
        };
    }

    /// <summary>
    /// As an async void event handler, any exception here, including the one thrown below, goes to
    /// the WinForms synchronization context rather than back to the code that raised the event.
    /// </summary>
    private async void OnCalibratingDevice(object? sender, EventArgs e)
    {
        if (_view.ConnectedDescription == null)
        {
            throw new InvalidOperationException(Properties.Resources.String438);
        }

        // Polling is stopped first so the detection scan and the wizard own the port; it restarts
        // in the finally block once a device was chosen, and on leaving earlier, on no
        // calibratable device or a cancelled dialog.
        await _pollDeviceService.StopPollingDevices();

        // Each entry pairs a detected device with its version and description; the list is read
        // twice, once to build the dialog names and once to map the chosen name back.
        IList<(uint Version, IDevice Device, DeviceDescription DeviceDescription)> availableDevices;
        try
        {
            // The wait cursor is shown while detection runs synchronously on the UI thread, and
            // the finally block restores it even if detection throws.
            Cursor.Current = Cursors.WaitCursor;
            // The progress callback is a no-op. ToList forces the whole scan to run inside this
            // try block instead of running lazily later.
            availableDevices = new ProgramRelayFBD.ApplicationLayer.DeviceDiscovery.DetectDevicesService(_deviceTargetRepo)
                .DetectStartingFromMainDevice(_view.Device, _ => { })
                .ToList();
        }
        finally
        {
            Cursor.Current = Cursors.Default;
        }

        // Only devices whose calibration type is not NotCalibration are offered, and they are
        // offered by name.
        var availableDeviceNames = availableDevices
            .Where(item => item.DeviceDescription.TypeCalibration != TypeCalibration.NotCalibration)
            .Select(item => item.DeviceDescription.Name).ToList();

        // No calibratable device among the detected ones: the user is told and polling resumes
        // before returning.
        if (!availableDeviceNames.Any())
        {
            ShowMessage(Properties.Resources.CalibrationNotSupportedForCurrentDeviceWithModules, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
            await _pollDeviceService.StartPollingDevices(null);
            return;
        }

        IDevice device;
        DeviceDescription connectedDescription;

        // The selection is matched back by name with First, so if two detected devices share a
        // name, the first one detected is used.
        using (var view = new SelectDeviceCalibrationView(availableDeviceNames))
        {
            if (view.ShowDialog(_view.Window) != DialogResult.OK)
            {
                await _pollDeviceService.StartPollingDevices(null);
                return;
            }

            (_, device, connectedDescription) = availableDevices.First(d => d.DeviceDescription.Name.Equals(view.SelectedItem));
        }

        // The flag stays raised through the wizard and the logic re-enable, and is cleared only
        // after polling has restarted.
        _isProgramming = true;
        try
        {
            // если не получилось открыть, то выкинет исключение и выйдем отсюда
            // просто всплывет messageBox
            device.TryOpenPort();

            // The wizard starts with a single entry page. The cast requires the chosen device to
            // be a concrete Device, otherwise InvalidCastException is raised inside the try block.
            using var f = new WizardForm(
                new[] { CreateCalibrationEntryPage(connectedDescription, (Device)device) },
                connectedDescription);
            f.ShowDialog(_view.Window);
        }
        finally
        {
            // The port is opened again whether the wizard closed normally or threw, so EnableLogic
            // can talk to the device.
            device.TryOpenPort();
            try
            {
                // EnableLogic runs on the thread pool so the UI stays responsive. Its failure is
                // shown in a message box instead of propagating, so the steps after it still run.
                await Task.Run(() => device.EnableLogic(connectedDescription));
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Error, _view.Window);
            }

            // Polling resumes only after a fixed 4000 ms pause following the logic re-enable.
            await Task.Delay(4000);
            await _pollDeviceService.StartPollingDevices(null);
            _isProgramming = false;
        }
    }

    /// <summary>
    /// Flattens the model infos of every project settings model and keeps those assignable to T;
    /// yields nothing when none match.
    /// </summary>
    public IEnumerable<T> GetDeviceOptions<T>()
    {
        return _projectSettingsModelRepo.GetAll().GetAllModelInfos().OfType<T>();
    }

    /// <summary>
    /// Groups devices by slot number and keeps input order within each slot. For example, inputs
    /// a(slot 1), b(slot 2), c(slot 1) give {1: [a, c], 2: [b]}. Empty input gives an empty
    /// dictionary.
    /// </summary>
    internal IDictionary<int, List<IRs485DeviceInfo>> SortToSlotNumber(IEnumerable<IRs485DeviceInfo> deviceInfos)
    {
        Dictionary<int, List<IRs485DeviceInfo>> results = new Dictionary<int, List<IRs485DeviceInfo>>();
        foreach (IRs485DeviceInfo deviceInfo in deviceInfos)
        {
            int slotName = deviceInfo.GetSlotNumber();
            if (results.TryGetValue(slotName, out List<IRs485DeviceInfo>? list))
            {
                list.Add(deviceInfo);
                continue;
            }
            results[slotName] = new List<IRs485DeviceInfo> { deviceInfo };
        }
        return results;
    }

    /// <summary>
    /// Keeps the menu command's check mark in line with the panel's current visibility.
    /// </summary>
    internal void OnStatePanel(Nevron.UI.WinForm.Controls.NCommand command, Control panel)
    {
        command.Checked = panel.Visible;
    }

    /// <summary>
    /// The check state is flipped first, and the new state decides the action: checked shows the
    /// panel, unchecked closes it.
    /// </summary>
    internal void OnShowPanel(Nevron.UI.WinForm.Controls.NCommand command, Nevron.UI.WinForm.Docking.INDockingPanel panel)
    {
        command.Checked = !command.Checked;
        if (command.Checked)
        {
            this.ShowDockingPanel(panel);
        }
        else
        {
            panel.Close();
        }
    }

    /// <summary>
    /// Docks the panel to the right of the root zone, then floats it as a 240x380 box centred on
    /// the window. For a 1000x800 window the box starts at (500-120, 400-190) = (380, 210). The
    /// batch operation groups both steps into one dock manager update.
    /// </summary>
    internal void ShowDockingPanel(Nevron.UI.WinForm.Docking.INDockingPanel panel)
    {
        _view.DockManager.StartBatchOperation();
        panel.PerformDock(_view.DockManager.RootContainer.RootZone, System.Windows.Forms.DockStyle.Right);
        panel.Float(new Rectangle((_view.Window.Width / 2) - 120, (_view.Window.Height / 2) - 190, 240, 380));
        _view.DockManager.EndBatchOperation();
    }

    /// <summary>
    /// Disposes the module only if it implements IDisposable. The field is cleared either way, so
    /// the next LoadVisualizationModule call loads a fresh instance.
    /// </summary>
    internal void DisposeVisualizationModule()
    {
        if (_moduleVisualization == null)
        {
            return;
        }

        (_moduleVisualization as IDisposable)?.Dispose();
        _moduleVisualization = null;
    }

    /// <summary>
    /// Reuses the cached module when its type's full name equals nameClass, ignoring case. fileName
    /// takes no part in the match. Otherwise the loader creates a new module with this presenter as
    /// host, and it replaces the cached one.
    /// </summary>
    public IModuleVisualization LoadVisualizationModule(string fileName, string nameClass)
    {
        // ReSharper disable once InvertIf
        if (_moduleVisualization != null && string.Equals(_moduleVisualization.GetType().FullName, nameClass, StringComparison.OrdinalIgnoreCase))
        {
            return _moduleVisualization;
        }

        return _moduleVisualization = _visualizationModuleLoader.LoadVisualizationModule(fileName, nameClass, this);
    }

    /// <summary>
    /// ThrowIfHasException rethrows an error the programming presenter recorded while its view was
    /// shown. The finally block lowers _isProgramming on both success and failure.
    /// </summary>
    public void StoreToDevice(ProgrammingPresenter programmingPresenter)
    {
        _isProgramming = true;
        try
        {
            programmingPresenter.ShowView(_view.Window);
            programmingPresenter.ThrowIfHasException();
        }
        finally
        {
            _isProgramming = false;
        }
    }

    /// <summary>
    /// A missing project document is treated as an invalid state and throws
    /// InvalidOperationException.
    /// </summary>
    public void SetModifiedProject()
    {
        var documentview = _view.GetProjectDocument() ?? throw new InvalidOperationException();
        if (documentview.IsModified) return;  //Если документ изменен и не сохранен, то ничего не делаем
        documentview.IsModified = true;
    }

    /// <summary>
    /// Clears module descriptions, macro templates and scheme documents before loading, so nothing
    /// from the previous project survives. Sections are fed to one SectionLoader in collection
    /// order, and items that are not NPersistentSection are skipped. The collection is emptied
    /// afterwards. If no section produced a project document, SerializationException is thrown.
    /// </summary>
    internal Nevron.Diagram.NDrawingDocument LoadProjectDocument(Nevron.Diagram.Extensions.NPersistentSectionCollection sectionCollection, Owen.General.Interfaces.IProgressHost<int> progressHost)
    {
        _view.ListModuleDescriptions.Clear();
        RemoveAllMacroTemplates();
        var sectionLoader = new ProgramRelayFBD.Serialization.SectionLoader(
            _view,
            _stFunctionRepository,
            _projectSettingsModelRepo,
            _deviceTargetRepo,
            _stContextProcessor,
            _containerTemplateRepository,
            _drawingDocumentRepo);
        ClearSchemeDocumentCollection();

        foreach (var item in sectionCollection.OfType<Nevron.Diagram.Extensions.NPersistentSection>())
        {
            sectionLoader.Load(item, progressHost, _mappingParameterRepository, _view.LibraryPresenter);
        }

        sectionCollection.Clear();
        return sectionLoader.ProjectDocument ?? throw new System.Runtime.Serialization.SerializationException(Properties.Resources.String25);
    }

    public void RemoveAllMacroTemplates()
    {
        _view.LibraryPresenter.ClearMacroCollection();
    }

    /// <summary>
    /// Lets the user pick among all devices, with the connected description passed as context.
    /// </summary>
    internal DeviceDescription SelectDevice()
    {
        return _selectDeviceService.AmongAllDevices(_view.ConnectedDescription);
    }

    /// <summary>
    /// Returns null when the document is null or when its client is not an IViewPanel.
    /// </summary>
    public static IDocumentContainer? GetMainView(Nevron.UI.WinForm.Controls.NUIDocument? document)
    {
        return (document?.Client as IViewPanel)?.GetMainView();
    }

    private static IProgrammingController CreateProgrammingController(IDeviceCommunication deviceCommunication)
    {
        return new ProgramRelayFBD.ApplicationLayer.Series200.ProgrammingDeviceController(deviceCommunication);
    }

    /// <summary>
    /// Uses the main-device firmware repository and a write service built with isWritingProgram
    /// false, which selects the firmware-update prompt. WithAggregatedExceptions wraps any failure
    /// of the update.
    /// </summary>
    internal async Task<bool> WriteFirmwareToConnectedDeviceAsync(Device device, DeviceDescription connectedDevice)
    {
        var firmwareRepository = CreateFirmwareRepository(connectedDevice.DeviceFamily, true);
        var writeFirmwareService = CreateWriteFirmwareService(device, connectedDevice, false);
        var updateFirmwareService = new ProgramRelayFBD.ApplicationLayer.UpdateDeviceFirmwareService(
            firmwareRepository,
            writeFirmwareService,
            new DefaultErrorStreamOut(_view.Window));

        return await updateFirmwareService.UpdateConnectedDevice(connectedDevice, _showProgrammingViewService, device).WithAggregatedExceptions();
    }

    /// <summary>
    /// Offers every non-macro target except the ContainersVer2 family. When the connected device is
    /// ContainersVer2, the device page is null and only the module page is usable. Returns false
    /// when the dialog is cancelled or no device description was picked. The pages are disposed
    /// with ?. because the first one may be null.
    /// </summary>
    internal async Task<bool> WriteFirmwareToDeadDevice(Device mainDevice, DeviceDescription? connectedDescription)
    {
        var presenter = new SelectFirmwarePresenter(
            _mapVersions,
            _deviceTargetRepo.GetAllButMacro().Select(item => item.GetDeviceDescription()).Where(d => d.DeviceFamily is not Owen.ProgrammableRelay.ContainersVer2.ContainersVer2System),
            GetAllModuleDescriptions());

        Control? modifyFirmware = connectedDescription?.DeviceFamily is Owen.ProgrammableRelay.ContainersVer2.ContainersVer2System ? null : new Views.SelectDeviceFirmware(
            new Presenters.SelectDeviceFirmwareViewModel(presenter),
            mainDevice);
        var pages = new Control[] { modifyFirmware,
            new Views.SelectModuleFirmware(new Presenters.SelectModuleFirmwareViewModel(presenter, mainDevice, connectedDescription)) };
        SelectFirmwareForm form = new SelectFirmwareForm(presenter, pages);
        try
        {
            if (form.ShowDialog(_view.Window) == DialogResult.OK)
            {
                if (presenter.SelectedDeviceDescription == null) return false;
                // Firmware is written to the device and description the user picked in the dialog,
                // not to mainDevice.
                var firmwareRepository = CreateFirmwareRepository(presenter.SelectedDeviceDescription.DeviceFamily, true);
                var writeFirmwareService = CreateWriteFirmwareService(presenter.SelectedDevice, presenter.SelectedDeviceDescription, false);
                var updateFirmwareService = new ProgramRelayFBD.ApplicationLayer.UpdateDeviceFirmwareService(
                    firmwareRepository,
                    writeFirmwareService,
                    new DefaultErrorStreamOut(_view.Window));
                return await updateFirmwareService.UpdateDeadDevice(presenter.SelectedDeviceDescription, _showProgrammingViewService);
            }
        }
        finally
        {
            foreach (var page in pages) page?.Dispose();
            form.Dispose();
        }

        return false;
    }

    /// <summary>
    /// Slot 0 is always the current main device. Each extension model is matched to a module
    /// description by Dev, compared in upper case, and its slot is shifted by one, so SlotNumber 0
    /// becomes slot 1. ToDictionary throws ArgumentException if two module descriptions share a Dev
    /// that differs only in case. Select is deferred, so the unsupported-device exception is raised
    /// when the sequence is enumerated, not here.
    /// </summary>
    internal ProgramRelayFBD.DomainLayer.DevicesConfiguration CreateDevicesConfiguration()
    {
        var devicesMap = GetAllModuleDescriptions().ToDictionary(item => item.Dev.ToUpperInvariant());
        var configurationItems = _projectSettingsModelRepo.GetDeviceExtensionModels().Select(item =>
        {
            if (!devicesMap.TryGetValue(item.HardwareDev.ToUpper(System.Globalization.CultureInfo.InvariantCulture), out var deviceDescription))
            {
                throw new Owen.ProgrammableRelay.ProgrammableRelayException(string.Format(Properties.Resources.DeviceNotSupported, item.Name));
            }

            return CreateConfigurationItem(deviceDescription.Clone(), item.SlotNumber + 1);
        });

        return new ProgramRelayFBD.DomainLayer.DevicesConfiguration(
            new[]
            {
                CreateConfigurationItem(_currentDeviceDescription.Clone(), 0),
            }.Concat(configurationItems));
    }

    /// <summary>
    /// The version comes from the firmware repository built for the main device, even for modules.
    /// A null version throws ProgrammableRelayException, and a version is required for every
    /// configuration item.
    /// </summary>
    private ProgramRelayFBD.DomainLayer.ConfigurationItem CreateConfigurationItem(DeviceDescription deviceDescription, uint slotNumber)
    {
        var version =
            CreateFirmwareRepository(deviceDescription.DeviceFamily, true).LoadVersionOnlyByDeviceDescription(deviceDescription)
            ?? throw new Owen.ProgrammableRelay.ProgrammableRelayException(Properties.Resources.String34);

        return new ProgramRelayFBD.DomainLayer.ConfigurationItem(deviceDescription, version.ToString()!)
        {
            SlotNumber = slotNumber
        };
    }

    /// <summary>
    /// The configuration parameters passed to the build environment are taken from the compiler
    /// itself.
    /// </summary>
    internal Task<bool> WriteUserProgramAsync(DeviceDescription deviceDescription, ProgramRelayFBD.DomainLayer.Compilers.BaseCompiler compiler, ProgramRelayFBD.ApplicationLayer.IBuildEnvironment buildEnvironment, IProgrammingController programmingController, IProgrammingView programmingView, IMessageStreamOut errorStreamOut)
    {
        return buildEnvironment.WriteUserProgram(compiler, programmingController, programmingView, deviceDescription, compiler.GetConfigurationParameters(), errorStreamOut);
    }

    internal async Task WriteProgram(ProgramRelayFBD.ApplicationLayer.IMessageAdapter messageStreamOut)
    {
        // When the device supports a protection key and the project names a key file, the user
        // must confirm overwriting the key; answering No aborts before anything is compiled or
        // written.
        if (_currentDeviceDescription.CanSetKey && !string.IsNullOrEmpty(GetProgramKeyFileName()))
        {
            var result = MessageBoxEx.Show(Properties.Resources.WouldLikeRewriteProtectionKey, Brand.Current.AppTitle, MessageBoxButtons.YesNo,
                    OwenSystemImages.Information, _view.Window);
            if (result == DialogResult.No) return;
        }

        using var tokenSource = new CancellationTokenSource();
        try
        {
            // The launcher cancels any still-running compilation task before starting this store,
            // using this token source for the new task.
            await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(
                () => StoreProgramToDeviceAsync(
                        messageStreamOut,
                        CreateProgrammingController(new DeviceCommunication(_view.Device, _currentDeviceDescription)),
                        null,
                        tokenSource.Token),
            tokenSource).WithAggregatedExceptions();
        }
        catch (AggregateException e)
        {
            // The aggregate is flattened to its root cause. Firmware-asterisk and compiler errors
            // are reported by message only; any other error is passed whole to the message
            // adapter.
            var ex = e.Flatten().GetBaseException();
            switch (ex)
            {
                case ProgramRelayFBD.DomainLayer.FirmwareAggregate.FirmwareVersionContainsAsteriskException:
                case CompilerException:
                    messageStreamOut.WriteMessage(ex.Message);
                    break;

                default:
                    messageStreamOut.WriteMessage(ex, null);
                    break;
            }
        }
        finally
        {
            tokenSource.Dispose();
        }
    }

    /// <summary>
    /// Picks the write service. A ContainersVer2 family on a concrete Device gets the main-device
    /// service, which writes the current program and the device system files. A DevicePrmProxy gets
    /// the PRM module service with no system-file writer. Anything else gets the Series200 default
    /// service over a programming controller. The local functions make sure only the chosen service
    /// is constructed.
    /// </summary>
    private ProgramRelayFBD.ApplicationLayer.Interfaces.IWriteFirmwareService CreateWriteFirmwareService(IDevice device, DeviceDescription deviceDescription, bool isWritingProgram)
    {
        var additionalFileRepository = new ProgramRelayFBD.ApplicationLayer.ContainersVer2.WriteFileByModbusService(deviceDescription);
        var promptMessage = GetFirmwarePromptMessage(deviceDescription, isWritingProgram);
        ProgramRelayFBD.ApplicationLayer.Interfaces.IWriteFirmwareService CreateMainDeviceFirmwareService()
        {
            var recordRepository = new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.AdditionalFileRecordRepository();
            var writeCurrentProgramService = new ProgramRelayFBD.ApplicationLayer.ContainersVer2.WriteCurrentProgramService(device, (Owen.ProgrammableRelay.ContainersVer2.ContainersVer2System)deviceDescription.DeviceFamily, CreateCheckDevicePasswordService(), additionalFileRepository, recordRepository, _runProgramBuilderFile);
            var writeDeviceSystemFilesService = new ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSystemFiles.WriteDeviceSystemFilesService(
                device,
                new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSystemFileRepository(_readDevicePacketFile),
                CreateCheckDevicePasswordService());
            return new ProgramRelayFBD.ApplicationLayer.ContainersVer2.WriteFirmwareService(
                writeCurrentProgramService, _view.Window, this, promptMessage,
                new ProgramRelayFBD.ApplicationLayer.ContainersVer2.ReadDeviceFirmwareVersionService(), writeDeviceSystemFilesService);
        }

        ProgramRelayFBD.ApplicationLayer.Interfaces.IWriteFirmwareService CreateExtensionModuleFirmwareService()
        {
            return new ProgramRelayFBD.ApplicationLayer.ContainersVer2.WriteFirmwareService(
                new ProgramRelayFBD.ApplicationLayer.ContainersVer2.WritePrmFirmwareService(device, CreateCheckDevicePasswordService(), additionalFileRepository),
                _view.Window, this,
                promptMessage, new ProgramRelayFBD.ApplicationLayer.ReadDeviceFirmwareVersionService(), null);
        }
        ProgramRelayFBD.ApplicationLayer.Interfaces.IWriteFirmwareService firmwareService;
        if (deviceDescription.DeviceFamily is Owen.ProgrammableRelay.ContainersVer2.ContainersVer2System && device is Device) firmwareService = CreateMainDeviceFirmwareService();
        else if (device is Details.ContainersVer2.DevicePrmProxy) firmwareService = CreateExtensionModuleFirmwareService();
        else firmwareService = new ProgramRelayFBD.ApplicationLayer.Series200.DefaultWriteFirmwareService(CreateProgrammingController(new DeviceCommunication(device, deviceDescription)),
             this, this, promptMessage, new ProgramRelayFBD.ApplicationLayer.ReadDeviceFirmwareVersionService());
        return firmwareService;
    }

    /// <summary>
    /// The prompt depends on the family and on whether a program is being written.
    /// Non-ContainersVer2 devices get String253 for a plain firmware update and String33 otherwise.
    /// </summary>
    private static string GetFirmwarePromptMessage(DeviceDescription deviceDescription, bool isWritingProgram)
    {
        return (deviceDescription.DeviceFamily, isWritingProgram) switch
        {
            (Owen.ProgrammableRelay.ContainersVer2.ContainersVer2System, false) => Properties.Resources.FirmwareUpdateWarningMessage,
            (Owen.ProgrammableRelay.ContainersVer2.ContainersVer2System, true) => Properties.Resources.UpdateFirmwarePromptMessage,
            (_, false) => Properties.Resources.String253,
            _ => Properties.Resources.String33,
        };
    }

    /// <summary>
    /// Applies the same family and device-type test as CreateWriteFirmwareService to choose the
    /// firmware version reader.
    /// </summary>
    private static ProgramRelayFBD.ApplicationLayer.IReadDeviceFirmwareVersionService CreateReadDeviceFirmwareVersionService(IDevice device, DeviceDescription deviceDescription)
    {
        return deviceDescription.DeviceFamily is Owen.ProgrammableRelay.ContainersVer2.ContainersVer2System && device is Device ?
            new ProgramRelayFBD.ApplicationLayer.ContainersVer2.ReadDeviceFirmwareVersionService() : new ProgramRelayFBD.ApplicationLayer.ReadDeviceFirmwareVersionService();
    }

    /// <summary>
    /// ContainersVer2 firmware is supported only for the main device; asking for a module throws
    /// NotSupportedException. Other families read firmware through the brand repository over
    /// _mapVersions.
    /// </summary>
    private ProgramRelayFBD.DomainLayer.IFirmwareRepository CreateFirmwareRepository(DeviceFamily family, bool isMainDevice)
    {
        ProgramRelayFBD.DomainLayer.IFirmwareRepository firmwareRepository;
        if (family is Owen.ProgrammableRelay.ContainersVer2.ContainersVer2System)
        {
            if (isMainDevice)
            {
                firmwareRepository = new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.FirmwareFileRepository(new ProgramRelayFBD.InfrastructureLayer.ContainersVer2.DeviceDescriptionFileRepository());
            }
            else throw new NotSupportedException();
        }
        else
        {
            firmwareRepository = new ProgramRelayFBD.InfrastructureLayer.Details.FirmwareBrandRepository(
                   _mapVersions);
        }
        return firmwareRepository;
    }

    internal void LoadTargets()
    {
        // Each call appends the loaded version map to _mapVersions, so the firmware dialogs and
        // repositories only see versions loaded here.
        var loadDeviceVersionMapService = new ProgramRelayFBD.ApplicationLayer.LoadDeviceVersionMapService();
        _mapVersions.AddRange(loadDeviceVersionMapService.Load());

        // The dictionary is replaced with an empty one before loading, so a missing localization
        // file leaves an empty dictionary in place. Only FileNotFoundException is handled: the
        // hello window is paused so the message box is visible. Other I/O errors propagate.
        Nevron.Globalization.NLocalizationManager.Instance.Dictionary = new Nevron.Globalization.NDictionary();
        try
        {
            using (Stream stream = new FileStream(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Properties.Resources.LocalizationDictionary), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Nevron.Globalization.NLocalizationManager.Instance.Dictionary.Load(stream);
            }
        }
        catch (FileNotFoundException exc)
        {
            ((IManagerHelloWindow)_view).PauseHelloWindow();
            System.Windows.Forms.MessageBox.Show(exc.Message, Brand.Current.AppTitle);
        }

        var loadTargetsService = new ProgramRelayFBD.ApplicationLayer.LoadTargetsService(new ProgramRelayFBD.InfrastructureLayer.ContainersVer2.UtilitiesPacketRepository());

        // Every loaded target is registered in the target repository that later feeds device
        // detection, device selection and the firmware dialogs.
        foreach (var deviceTarget in loadTargetsService.LoadAll())
        {
            _deviceTargetRepo.AddTarget(deviceTarget);
        }
    }
}

/*
 * Small adapters and a factory used by the application layer. Four pipe commands each bind a
 * stored argument (port settings, a file name, or nothing) to a delegate, and pass the caller's
 * string callback through when executed. A variable container resolves descriptors against one
 * program. A panel agent tracks the commands it inserted into a Nevron command collection so it
 * can take them out again. The input/output factory picks a module host and a pin-type service by
 * device family before filling a drawing document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.AntiCorruptionLayer;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Proxies;
using ProgramRelayFBD.Properties;
using static ProgramRelayFBD.SettingSerialPort;
using InputOutputParameterModuleHost = ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters.InputOutputParameterModuleHost;

namespace ProgramRelayFBD.Factories
{
    /// <summary>
    /// The settings are captured now, but nothing runs until Execute hands them and the callback to
    /// the stored delegate.
    /// </summary>
    internal sealed class ConnectToDeviceCommand : IPipeCommand
    {
        private readonly SettingPort _settings;
        private readonly Action<SettingPort, Action<String>> _action;

        public ConnectToDeviceCommand(SettingPort settings,
            Action<SettingPort, Action<String>> action)
        {
            _settings = settings;
            _action = action;
        }

        public void Execute(Action<String> callback)
        {
            _action.Invoke(_settings, callback);
        }
    }

    /// <summary>
    /// Same pattern as ConnectToDeviceCommand, with a file name as the bound argument.
    /// </summary>
    internal sealed class StoreProjectCommand : IPipeCommand
    {
        private readonly String _fileName;
        private readonly Action<String, Action<string>> _action;

        public StoreProjectCommand(String fileName, Action<String, Action<string>> action)
        {
            _fileName = fileName;
            _action = action;
        }

        public void Execute(Action<string> callback)
        {
            _action.Invoke(_fileName, callback);
        }
    }

    /// <summary>
    /// Carries no argument; Execute only forwards the callback.
    /// </summary>
    internal sealed class ExitCommand : IPipeCommand
    {
        private readonly Action<Action<String>> _action;

        public ExitCommand(Action<Action<String>> action)
        {
            _action = action;
        }

        public void Execute(Action<string> callback)
        {
            _action.Invoke(callback);
        }
    }

    /// <summary>
    /// The file name is fixed at construction, so one instance always passes the same name.
    /// </summary>
    internal sealed class OpenProjectCommand : IPipeCommand
    {
        private readonly String _fileName;
        private readonly Action<String, Action<string>> _action;

        public OpenProjectCommand(String fileName, Action<String, Action<string>> action)
        {
            _fileName = fileName;
            _action = action;
        }

        public void Execute(Action<string> callback)
        {
            _action.Invoke(_fileName, callback);
        }
    }

    internal sealed class ProgramVariableCollection : IVariableCollectionContainer
    {
        private readonly ProgramCode _program;

        public ProgramVariableCollection(ProgramCode program)
        {
            if (program == null)
                throw new ArgumentNullException("program");
            _program = program;
        }

        /// <summary>
        /// A null descriptor yields null instead of throwing; otherwise the descriptor itself
        /// resolves the matching variable inside the stored program.
        /// </summary>
        public BaseVariable GetVariable(BaseVariableInfo variableDescriptor)
        {
            if (variableDescriptor == null)
                return null;
            return variableDescriptor.GetRealVariable(_program);
        }
    }

    /// <summary>
    /// Tracks only the commands it has added, so a replacement removes and disposes those and
    /// leaves any other commands in the collection untouched.
    /// </summary>
    internal sealed class PanelCommandsAgent : IDisposable
    {
        private readonly List<Nevron.UI.WinForm.Controls.NCommand> _panelCommands;
        private bool _disposed;

        public PanelCommandsAgent()
        {
            _panelCommands = new List<Nevron.UI.WinForm.Controls.NCommand>();
        }

        internal void ReplaceCommands(Nevron.UI.WinForm.Controls.NCommandCollection commandCollection,
            IEnumerable<Nevron.UI.WinForm.Controls.NCommand> commands)
        {
            RemovePanelCommandsFromCollection(commandCollection);
            // Materialised once so that the very same instances go into the tracking list and the
            // collection; enumerating a lazy sequence twice could yield different objects that
            // could not later be removed.
            var addCommands = commands.ToArray();
            _panelCommands.AddRange(addCommands);
            commandCollection.AddRange(addCommands);
        }

        private void RemovePanelCommandsFromCollection(Nevron.UI.WinForm.Controls.NCommandCollection commandCollection)
        {
            if (_panelCommands.Count == 0)
                return;
            foreach (var command in _panelCommands)
            {
                commandCollection.Remove(command);
                // Each tracked command is removed from the collection before it is disposed, and
                // the list is then cleared so the next replacement starts empty.
                command.Dispose();
            }
            _panelCommands.Clear();
        }

        /// <summary>
        /// Disposes the tracked commands without removing them from any collection; the flag makes
        /// repeat calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_disposed) return;
            foreach (var command in _panelCommands)
                command.Dispose();
            _disposed = true;
        }
    }

    internal sealed class DynamicInputOutputFactory : DomainLayer.Factories.InputOutputBaseDeviceFactory
    {
        private readonly ProgramRelayFBD.DomainLayer.ContainersVer2.IContainerTemplateRepository
            _containerTemplateRepository;
        private readonly ProgramRelayFBD.DomainLayer.ContainersVer2.IDescriptionItemRepository
            _descriptionItemRepository;
        private readonly ProgramRelayFBD.DomainLayer.IProjectSettingsModelRepository
            _projectSettingsModelRepository;

        public DynamicInputOutputFactory(DeviceDescription deviceDescription,
            ProgramRelayFBD.DomainLayer.ContainersVer2.IContainerTemplateRepository containerTemplateRepository,
            ProgramRelayFBD.DomainLayer.ContainersVer2.IDescriptionItemRepository descriptionItemRepository,
            IProjectSettingsModelRepository projectSettingsModelRepository)
            : base(deviceDescription)
        {
            _containerTemplateRepository = containerTemplateRepository;
            _descriptionItemRepository = descriptionItemRepository;
            _projectSettingsModelRepository = projectSettingsModelRepository;
        }

        /// <summary>
        /// Needs at least one view, and the first view must be a DrawingView, otherwise the cast
        /// throws InvalidCastException.
        /// </summary>
        protected override void AddInputsOutputsToDocument(NDrawingDocument document)
        {
            if (document.Views.Length < 1)
                throw new InvalidOperationException(Resources.String674);
            var view = (DrawingView)document.Views[0];
            // The document bounds are fitted to the view before any inputs or outputs are placed.
            FitDocumentBoundsToView(document, view);
            Owen.ExternalInterfaces.Interfaces.IModuleHost inputOutputParameterModuleHost;
            ProgramRelayFBD.ApplicationLayer.Services.IDetermineInputOutputPinTypeService determineInputOutputPinTypeService;
            // A ContainersVer2System family gets container-aware services; any other family uses
            // the plain module host and pin-type service.
            var containersVer2System = _description.DeviceFamily as Owen.ProgrammableRelay.ContainersVer2.ContainersVer2System;
            if (containersVer2System != null)
            {
                var deviceDescriptionRepository =
                    new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceDescriptionRepository(
                        _description, _projectSettingsModelRepository);
                var linkerDescriptionItemRepository =
                    new ProgramRelayFBD.InfrastructureLayer.ContainersVer2.LinkerDescriptionItemRepository(_descriptionItemRepository,
                        containersVer2System);
                // The link description items are loaded once here, and the resulting entries
                // repository is shared by the module host and the pin-type service so both work
                // from the same links.
                var linkerEntriesRepository =
                    new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.LinkerEntriesRepository(
                        linkerDescriptionItemRepository.LoadLinkDescriptionItems());
                inputOutputParameterModuleHost = new InputOutputParameterModuleHost(_description,
                    _containerTemplateRepository, linkerEntriesRepository, deviceDescriptionRepository);
                determineInputOutputPinTypeService = new ProgramRelayFBD.ApplicationLayer.ContainersVer2.DetermineInputOutputPinTypeService(
                    _containerTemplateRepository, linkerEntriesRepository, new Owen.DeviceContainersVer2.FindDescriptorSectionService(),
                    new ProgramRelayFBD.DomainLayer.ContainersVer2.Services.FindNodeIndexService(), new ProgramRelayFBD.DomainLayer.ContainersVer2.Services.FindNodeValueService(), deviceDescriptionRepository);
            }
            else
            {
                inputOutputParameterModuleHost = new InputOutputModuleHost(_description);
                determineInputOutputPinTypeService = new DetermineInputOutputPinTypeService();
            }
            // The proxy lives only for the single AddByDeviceDescription call and is disposed
            // afterwards, even when that call throws.
            using (var proxy = new DynamicInOutProxy())
            {
                var service = new AddInputsOutputsToDocumentService(proxy, determineInputOutputPinTypeService,
                    inputOutputParameterModuleHost);
                service.AddByDeviceDescription(_description, document);
            }
        }
    }
}

/*
 * Keeps the variables panel and the scheme in step with renames and retypes of variables by
 * registering domain-event handlers, and serves a named pipe whose text messages become commands
 * run against this presenter. The handler choice depends on the device family's container version.
 * Handlers for slave-device variables are added only when the device has a Modbus master. Every
 * registering method is a C# iterator, so nothing is registered until the caller enumerates the
 * sequence, and each element is the IDisposable returned by that registration call.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    using AQteck.MessageBox;
    using AQteck.SymbolScreen;
    using CommandProcessor;
    using Factories;
    using Microsoft.Win32;
    using ProgramRelayFBD.MVP;
    using Nevron.Diagram;
    using Owen.ExternalInterfaces;
    using Owen.ExternalInterfaces.Interfaces;
    using Owen.General;
    using Owen.ProgrammableRelay;
    using Owen.ProgrammableRelay.Events;
    using ProgramRelayFBD.ApplicationLayer;
    using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
    using ProgramRelayFBD.ApplicationLayer.Interfaces;
    using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
    using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
    using ProgramRelayFBD.ApplicationLayer.Simulation;
    using ProgramRelayFBD.ApplicationLayer.VariablesTable;
    using ProgramRelayFBD.DomainLayer;
    using ProgramRelayFBD.DomainLayer.Interfaces;
    using ProgramRelayFBD.DomainLayer.Project;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO.Pipes;
    using System.IO.Ports;
    using System.Text;
    using System.Text.Json;
    using System.Threading.Tasks;

    public sealed partial class FormPresenter :
        BasePresenter<IFormView>
        , IConfigurationParameters, IPipeCommands, INotifyPropertyChanged, ISelectVariableService, IProjectSettingsFacade,
        IDeviceDescriptor, INetworkDevicesInfo, IProjectModifier,
        IShowingMessage, IMacroesLoader,
        IMainPresenter, ISchemeDocumentCollection,
        ISimulationController,
        IElementEditorPresenter, IDomainEventHandler<DeviceTargetWasDeployedEvent>, ILoadVisualizationModuleService
    {
        private sealed partial class HandlerRegistrations
        {
            /// <summary>
            /// Supplies the variables panel presenter and event aggregator that the created
            /// handlers are given.
            /// </summary>
            private readonly FormPresenter presenter;
            private readonly DrawingDocument projectDocument;

            internal HandlerRegistrations(FormPresenter presenter, DrawingDocument projectDocument)
            {
                this.presenter = presenter;
                this.projectDocument = projectDocument;
            }

            /// <summary>
            /// One type-changed handler serves both local and remote type events, and one
            /// name-changed handler serves both name events. Because this is an iterator,
            /// enumerating the result a second time builds new handlers and registers them again.
            /// </summary>
            internal IEnumerable<IDisposable> RegisterContainerHandlers()
            {
                var typeChangedHandler = new ApplicationLayer.ContainersVer2.VariableTable.VariableTypeChangedHandler(projectDocument, presenter._variablesPanelPresenter, presenter._eventAggregator, projectDocument.ManagerInfoVariables);
                var nameChangedHandler = new ApplicationLayer.ContainersVer2.VariableTable.VariableNameChangedHandler(presenter._variablesPanelPresenter, projectDocument, presenter._eventAggregator, projectDocument.ManagerInfoVariables);
                yield return DomainEvents.RegisterHandler<VariableTypeChangedEvent>(typeChangedHandler.Handle);
                yield return DomainEvents.RegisterHandler<RemoteVariableTypeChangedEvent>(typeChangedHandler.Handle);
                yield return DomainEvents.RegisterHandler<VariableNameChangedEvent>(nameChangedHandler.Handle);
                yield return DomainEvents.RegisterHandler<RemoteVariableNameChangedEvent>(nameChangedHandler.Handle);
            }

            /// <summary>
            /// Same four registrations as the container variant, but these handlers are built
            /// without the event aggregator.
            /// </summary>
            internal IEnumerable<IDisposable> RegisterTableHandlers()
            {
                var typeChangedHandler = new ApplicationLayer.VariablesTable.VariableTypeChangedHandler(projectDocument, presenter._variablesPanelPresenter, projectDocument.ManagerInfoVariables);
                var nameChangedHandler = new ApplicationLayer.VariablesTable.VariableNameChangedHandler(presenter._variablesPanelPresenter, projectDocument, projectDocument.ManagerInfoVariables);
                yield return DomainEvents.RegisterHandler<VariableTypeChangedEvent>(typeChangedHandler.Handle);
                yield return DomainEvents.RegisterHandler<RemoteVariableTypeChangedEvent>(typeChangedHandler.Handle);
                yield return DomainEvents.RegisterHandler<VariableNameChangedEvent>(nameChangedHandler.Handle);
                yield return DomainEvents.RegisterHandler<RemoteVariableNameChangedEvent>(nameChangedHandler.Handle);
            }
        }

        /// <summary>
        /// Keeps the variables panel and the scheme in step with the renames and retypes made in the variables table;
        /// projects with containers also pass them on to the containers.
        /// </summary>
        private IEnumerable<IDisposable> RegisterTablesLinkageOn(DrawingDocument drawingDocument)
        {
            var registrations = new HandlerRegistrations(this, drawingDocument);
            // Only version 2 selects the container handlers. Any other value, for example 1, falls
            // back to the table handlers.
            return _currentDeviceDescription.DeviceFamily.VersionContainers == 2
                ? registrations.RegisterContainerHandlers()
                : registrations.RegisterTableHandlers();
        }

        /// <summary>Turns on the analysis of the variable changes of the project, which updates the program.</summary>
        private IEnumerable<IDisposable> RegisterAnalyzerOn()
        {
            // The project document is taken from the view when the sequence is enumerated, not
            // when this method is called.
            return RegisterVariableChangeHandlers(_view.GetProjectDocument());
        }

        /// <summary>
        /// While the variables table is open, the changes made in it to the variables of the slave devices reach their
        /// models; a device without a Modbus master has none.
        /// </summary>
        private IEnumerable<IDisposable> ManagerVariablesPresenterEventHandlerRegistration(VariableTable.ManagerVariablesPresenter manager,
            DomainLayer.ContainersVer2.Master.IRemoteVariableModelRepository remoteVariableModelRepo)
        {
            var masterModbus = _currentDeviceDescription.MasterModbus;
            // No Modbus master means an empty sequence, so no remote-variable handler is
            // registered.
            if (masterModbus == null)
                yield break;
            var functionManager = new NetworkVariableFunctionManager(masterModbus.ReadFunctions, masterModbus.WriteFunctions);
            // The validator chain is built from the master's read and write function lists, so
            // remote variables are checked against the functions this device supports.
            var updateRemoteVariableService = new ApplicationLayer.ContainersVer2.Master.UpdateRemoteVariableService(remoteVariableModelRepo,
                _view.GetProjectDocument().ManagerInfoVariables, Details.DeviceSettingsPresenterBuilder.CreateValidatorChain(functionManager),
                new ContainersVer2.Master.AdapterToMasterContext(_eventAggregator));
            yield return _eventAggregator.RegisterHandler(new ContainersVer2.Master.RemoteVariableEventsHandler(updateRemoteVariableService));
        }

        /// <summary>
        /// Never returns normally, because both loops are unbounded. Each pass of the outer loop
        /// serves one client connection.
        /// </summary>
        private async Task RunPipeServerAsync(string pipeName)
        {
            while (true)
            {
                // Allows up to 3 server instances of this name. Message mode and asynchronous I/O
                // are used. The stream is disposed when its client disconnects, and a fresh one is
                // then created for the next client.
                using (var pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 3, PipeTransmissionMode.Message, PipeOptions.Asynchronous))
                {
                    var commandFactory = new PipeCommandFactory();
                    await pipeServer.WaitForConnectionAsync();
                    // Each ReadAsync result is decoded and parsed on its own. A message larger
                    // than 512 bytes therefore reaches the command factory as several separate
                    // pieces.
                    var buffer = new byte[512];
                    while (true)
                    {
                        int result = await pipeServer.ReadAsync(buffer, 0, buffer.Length);
                        Trace.WriteLine("Прочитано - " + result);
                        // Zero bytes read means the client closed the pipe. The inner loop ends,
                        // so the stream is disposed and a new connection is awaited.
                        if (result == 0)
                        {
                            break;
                        }

                        try
                        {
                            // Encoding.Unicode is UTF-16 little-endian, two bytes per character,
                            // so 10 bytes read give 5 characters. Trailing NUL characters are then
                            // trimmed.
                            string text = Encoding.Unicode.GetString(buffer, 0, result).TrimEnd('\0');
                            Trace.WriteLine(text);
                            // The presenter itself is passed as the receiver that the created
                            // commands act on.
                            foreach (IPipeCommand command in commandFactory.CreatePipeCommands(text, this))
                            {
                                try
                                {
                                    // Each command sends its answers back through the same pipe
                                    // via the callback.
                                    command.Execute(answer => WriteAsync(pipeServer, answer));
                                }
                                catch (Exception ex)
                                {
                                    // A failing command reports "Failure: " with the innermost
                                    // exception message. The remaining commands of the same
                                    // message still run.
                                    WriteAsync(pipeServer, "Failure: " + ex.GetBaseException().Message);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Covers failures while decoding or creating commands. The error is
                            // reported to the client and reading continues on the same connection.
                            WriteAsync(pipeServer, "Failure: " + ex.GetBaseException().Message);
                        }
                    }
                }
            }
        }
    }
}

/*
 * Handles two add-on commands: returning project settings translated from the device description,
 * and building the first scheme document. A build checks variable names synchronously, then starts
 * compilation without awaiting it and returns success at once. The outcome reaches subscribers
 * only through the event aggregator, as ProjectVariablesBuildCompletedEvent on success or
 * BuildProcessFailedEvent on a fault. While compiling, device discovery is stopped and two domain
 * event handlers are registered, so functions are compiled alongside the project; discovery is
 * begun again afterwards.
 */
using CommandProcessor;
using ProgramRelayFbd.Messages.Commands;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFbd.Messages.Events.ProjectBuilding;
using ProgramRelayFbd.Messages.Events;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ProgramRelayFBD.Properties;
using ProgramRelayFbd.Messages;
using System.Threading;
using ProgramRelayFBD.ApplicationLayer.ST;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.ApplicationLayer;
using Owen.General;
using ProgramRelayFBD.DomainLayer.Events;
using Owen.ProgrammableRelay;
using Owen.General.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns
{
    internal class OwenDeviceConfigurationProcessor : BaseCommandProcessor
    {
        private readonly FormPresenter _mainPresenter;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Репозиторий функций.
        /// </summary>
        private readonly IFunctionRepository _stFunctionRepo;

        /// <summary>
        /// Контекст прграмнного обеспечения.
        /// </summary>
        private readonly ICommandProcessor _stContextProcessor;

        public OwenDeviceConfigurationProcessor(FormPresenter mainPresenter, IEventAggregator eventAggregator, IFunctionRepository stFunctionRepo, ICommandProcessor stContextProcessor,
            BaseCommandProcessor next = null) : base(next)
        {
            this._mainPresenter = mainPresenter;
            // The event aggregator, function repository and ST context processor are required; a
            // null one throws ArgumentNullException here.
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _stFunctionRepo = stFunctionRepo ?? throw new ArgumentNullException(nameof(stFunctionRepo));
            _stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
        }

        protected override CommandResult HandleCommand(Command command)
        {
            if (command is BuildProjectCommand buildProjectCommand)
                return this.HandleBuildProjectCommand();

            if (command is GetProjectSettingsCommand getProjectSettingsCommand)
                return this.HandleGetProjectSettingsCommand();

            throw new UnhandledCommandException(command);
        }

        /// <summary>
        /// Обработать команду <see cref="GetProjectSettingsCommand"/>.
        /// </summary>
        private CommandResult HandleGetProjectSettingsCommand()
        {
            var deviceDescription = this._mainPresenter.GetDeviceDescription();
            return new GetProjectSettingsResult(DeviceDescriptionTranslator.ConvertTo(deviceDescription));
        }

        private CommandResult HandleBuildProjectCommand()
        {
            // Only the first scheme document is built; with none, InvalidOperationException is
            // thrown synchronously to the caller.
            var projectDocument = this._mainPresenter.GetSchemeDocuments().FirstOrDefault() 
                ?? throw new InvalidOperationException(Resources.ProjectNotDefined);

            // Runs before compilation starts, so duplicate names throw from HandleCommand rather
            // than arriving through the failure event.
            CheckVariableNamesUniqueness(projectDocument);
            var variableInfoRepo = new VariableInfoRepository(null);

            // The task is not awaited. Its continuation runs only on a fault: the
            // AggregateException is flattened and the message of its base exception is published
            // as BuildProcessFailedEvent. A task that ends cancelled rather than faulted triggers
            // no failure event.
            CompileProjectAsync(projectDocument, variableInfoRepo).ContinueWith(t => _eventAggregator.Publish(new BuildProcessFailedEvent(t.Exception.Flatten().GetBaseException().Message)), TaskContinuationOptions.OnlyOnFaulted);

            // Success here means the build was started, not that it finished.
            return SuccessfulResult.Instance;
        }
        /// <summary>
        /// Получить стандартные переменные.
        /// </summary>
        /// <param name="variableInfoRepo">Репозиторий переменных.</param>
        private static IEnumerable<VariableData> GetStandartVariables(IVariableInfoRepository variableInfoRepo) => variableInfoRepo.GetAll().OfType<VariableInfo>().Select(VariableTranslator.To);

        /// <summary>
        /// Получить сетевые переменные.
        /// </summary>
        /// <param name="variableInfoRepo">Репозиторий переменных.</param>
        private static IEnumerable<VariableData> GetNetworkVariables(IVariableInfoRepository variableInfoRepo) => variableInfoRepo.GetAll().OfType<NetworkVariableInfo>().Select(VariableTranslator.To);


        /// <summary>
        /// Groups remote network variables by the name of their device model into (device name,
        /// translated variables) pairs, in the order each name first appears. For example, A on
        /// dev1, B on dev2 and C on dev1 yield (dev1, [A, C]) and (dev2, [B]).
        /// </summary>
        private static IEnumerable<(string, VariableData[])> GetRemoteVariables(IVariableInfoRepository variableInfoRepo)
        {
            return variableInfoRepo.GetAll()
                .OfType<ProgramRelayFBD.Helper.RemoteNetworkVariableInfo>()
                .ToList()
                .GroupBy(item => item.VariableModel.DeviceModelInfo.Name)
                .Select(item => (item.Key, item.Select(VariableTranslator.To).ToArray()));
        }

        /// <summary>
        /// Проверка <see cref="VariableInfo.NameVariable"/> на уникальность.
        /// </summary>
        /// <param name="projectDocument">Элемент описания проекта.</param>
        /// <exception cref="InvalidOperationException">
        /// <paramref name="projectDocument"/> содержит переменные с одинаковым <see cref="VariableInfo.NameVariable"/>..
        /// </exception>
        private static void CheckVariableNamesUniqueness(DrawingDocument projectDocument)
        {
            // Groups all variables by NameVariable using default string equality, which is
            // case-sensitive, and keeps names seen more than once; names x, y, x give [x].
            var variableNames = projectDocument.ManagerInfoVariables.GetVariables(null).GroupBy(item => item.NameVariable).Where(item => item.Count() > 1).Select(item => item.Key).ToArray();
            if (variableNames.Length != 0)
            {
                // All duplicate names are reported at once, one per line, inside the formatted
                // resource message.
                throw new InvalidOperationException(string.Format(Resources.VariablesHaveSameNames, string.Join(Environment.NewLine, variableNames)));
            }
        }

        /// <summary>
        /// Скомпилировать сеть.
        /// </summary>
        /// <param name="projectDocument">Документ описания сети.</param>
        /// <param name="variableInfoRepo">Репозиторий переменных.</param>
        /// <returns>
        /// <see cref="Task"/> представляющий работу.
        /// </returns>
        private async Task CompileProjectAsync(DrawingDocument projectDocument, IVariableInfoRepository variableInfoRepo)
        {
            var compileCancellation = new CancellationTokenSource();
            var belongingSpecification = new VariableBelongsToProjectDocumentSpecification(projectDocument.UniqueId);

            try
            {
                // Device discovery is ended before compiling and begun again in finally, even when
                // compilation throws.
                await _mainPresenter.EndDiscoveringDevices().WithAggregatedExceptions();

                var view = projectDocument.GetMainView() as DrawingView;
                var compiler = projectDocument.CreateCompiler(view, false);

                var collectCompiledProjectVariables = new CollectCompiledProjectVariablesService();
                // The same compiledFunctionRepo goes to the building-started handler and to the
                // compile-all-functions step, so both work on one set of compiled functions per
                // build.
                var compiledFunctionRepo = new CompiledFunctionRepository();
                var handler = new StFunctionBuildingStartedEventHandler(_stFunctionRepo, compiledFunctionRepo);
                var compileAllFunctions = new CompileAllFunctionsService(_stContextProcessor);

                // The combined registration is disposed when the block exits, whether compilation
                // completes or throws.
                using (DomainEvents.RegisterHandler<StFunctionBuildingStartedEvent>(handler.Handle)
                .Union(DomainEvents.RegisterAsyncHandler<CompilationStartedEvent>(ev =>
                {
                    compileAllFunctions.Compile(ev.LogicGenerator, compiledFunctionRepo);
                    // Functions compile synchronously inside the handler, which then returns an
                    // already completed task.
                    return Task.FromResult(false);
                })))
                {
                    var compilationResult = await _mainPresenter.RunCompilationTask(() => collectCompiledProjectVariables.Collect(compiler, variableInfoRepo,
                        belongingSpecification, compileCancellation.Token), compileCancellation).WithAggregatedExceptions();

                    // Materialised once because the list is enumerated twice when the event is
                    // built.
                    var remoteVariables = GetRemoteVariables(variableInfoRepo).ToList();
                    // Pairs each variable descriptor with its position in the compiled program. It
                    // is materialised because it is read twice, and any lookup failure inside To
                    // surfaces here, within the try.
                    var variables = To(variableInfoRepo.GetAll(), compilationResult.Program).ToList();

                    // The event carries parallel sequences matched by index: remote device names
                    // with their variable arrays, and descriptor ids with their locations.
                    _eventAggregator.Publish(new ProjectVariablesBuildCompletedEvent(
                        GetStandartVariables(variableInfoRepo),
                        GetNetworkVariables(variableInfoRepo),
                        remoteVariables.Select(item => item.Item1),
                        remoteVariables.Select(item => item.Item2),
                        variables.Select(item => item.UniqueId),
                        variables.Select(item => item.Location)
                        ));
                }
            }
            finally
            {
                compileCancellation.Dispose();
                // Runs whether the try block completes or throws.
                _mainPresenter.BeginDiscoveringDevices(null);
            }
        }

        /// <summary>
        /// Maps each descriptor to its variable's index in the generator's variable list. For
        /// example, generator ids [a, b, c] give {a:0, b:1, c:2}, so a descriptor whose variable is
        /// c yields Location 2. ToDictionary throws on a repeated id, and a variable missing from
        /// the generator throws KeyNotFoundException; because this is an iterator, both surface
        /// only when the result is enumerated.
        /// </summary>
        private static IEnumerable<(Guid UniqueId, int Location)> To(IEnumerable<IVariableDescriptor> variableDescriptors, ProgramCode program)
        {
            var variableDictionary = program.Generator.GetVariables().Select((variable, i) => (variable.Id, i)).ToDictionary(item => item.Id, item => item.i);

            foreach (var (Descriptor, Variable) in variableDescriptors.Select(item => (item, item.GetVariable(program))))
            {
                yield return (Descriptor.UniqueId, variableDictionary[Variable.Id]);
            }
        }
    }
}

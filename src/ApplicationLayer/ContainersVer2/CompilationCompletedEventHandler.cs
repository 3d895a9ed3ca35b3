/*
 * Runs the post-compilation steps of a program build. Remote network variables become master
 * Modbus container nodes, which are built into the master container and written to a master dat
 * file. The UGM container is then updated and written to its own dat file. Next the build service
 * compiles the program with a container program builder. Finally, the compiled logic container
 * data is written to a .dat file named after the logic container. All of these steps share one
 * container repository, so the master and UGM changes are already in it when the program is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Owen.ExternalInterfaces.InternalVisualization.Messages.Events;
using Owen.DeviceContainersVer2;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Containers;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Factories;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    internal sealed class CompilationCompletedEventHandler : IDomainEventAsyncHandler<CompilationCompletedEvent>
    {
        private readonly IBuildCompilerFilesService _buildCompilerFilesService;
        private readonly IAdditionalFileRecordRepository _additionalProgramFilesRepository;
        private readonly IWriteToFileService _writeDataToFileService;
        private readonly DetermineBusyInputAndOutputAreasOfMasterContainer _determineBusyInputAndOutputAreas;
        private readonly GenerateMasterDatFile _generateMasterDatFile;
        private readonly IRemoteSlaveDeviceModelRepository _deviceModelRepository;
        private readonly Owen.Compiling.ICompiler _compiler;
        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly GenerateUgmDatFile _generateUgmDatFile;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
        private readonly IContainerRepository _containerRepository;

        /// <summary>
        /// Only four of the dependencies are null-checked. The three helpers created at the end
        /// capture the same file writer and repositories as the handler, so every dat file is
        /// written through the one writer.
        /// </summary>
        public CompilationCompletedEventHandler(
            IBuildCompilerFilesService buildCompilerFilesService,
            IAdditionalFileRecordRepository additionalProgramFilesRepository,
            IWriteToFileService writeDataToFileService,
            IRemoteSlaveDeviceModelRepository deviceModelRepository,
            Owen.Compiling.ICompiler compiler,
            IMappingParameterRepository mappingParameterRepository,
            IDeviceDescriptionRepository deviceDescriptionRepository,
            IContainerRepository containerRepository)

        {
            _buildCompilerFilesService = buildCompilerFilesService ?? throw new ArgumentNullException(nameof(buildCompilerFilesService));
            _additionalProgramFilesRepository = additionalProgramFilesRepository ?? throw new ArgumentNullException(nameof(additionalProgramFilesRepository));
            _writeDataToFileService = writeDataToFileService;
            _deviceModelRepository = deviceModelRepository;
            _compiler = compiler ?? throw new ArgumentNullException(nameof(compiler));
            _mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
            _deviceDescriptionRepository = deviceDescriptionRepository;
            _containerRepository = containerRepository;
            _determineBusyInputAndOutputAreas = new DetermineBusyInputAndOutputAreasOfMasterContainer();
            _generateMasterDatFile = new GenerateMasterDatFile(_writeDataToFileService);
            _generateUgmDatFile = new GenerateUgmDatFile(
                deviceModelRepository, _writeDataToFileService,
                containerRepository, deviceDescriptionRepository);
        }

        public async Task Handle(CompilationCompletedEvent ev)
        {
            var findNodeIndexService = new FindNodeIndexService();
            var findContainerParameter = new FindParameterPropertyService(new FindPropertySectionService());
            // This one id manager is passed to the consistency service, the program builder and
            // the parameter descriptor factory, so within one event all the ids they assign come
            // from a single instance.
            var idManager = new UniqueIdManager(1074741824)
            {
                MinId = 1073741824
            };

            // Built from the current device family description; it falls back to a no-op service
            // when the family has no matching container description.
            var consistencyService = CreateConsistencyService(_containerRepository, idManager);
            var findDescriptorSectionService = new FindDescriptorSectionService();
            var masterContainerNodeRepo = new MasterContainerNodeRepository(ev.Program);
            // This repository holds only the variables that pass FilterVariable and is given to
            // the program builder. Where is deferred, so the filter, and its CompilerException for
            // virtual variables, runs only when the wrapped repository enumerates the sequence.
            var variableInfoRepo = new InfrastructureLayer.Adapters.ContainersVer2.VariableInfoRepository(
                new DomainLayer.VariableInfoRepository(ev.Variables.Where(FilterVariable))
            );
            // This unfiltered view of all the event's variables feeds the master Modbus step,
            // including its lookups of command variables by unique id.
            var variableInfo = new InfrastructureLayer.Adapters.ContainersVer2.VariableInfoRepository(
                new DomainLayer.VariableInfoRepository(ev.Variables)
            );
            var containerProgramBuilder = new ContainersProgramBuilder(
                ev.LinkerDescriptionItemRepository,
                findNodeIndexService,
                ev.FindContainerParameterLocation,
                _containerRepository,
                new UpdateNodeThatDescribeVariableService(
                    _containerRepository, findDescriptorSectionService
                ),
                new LinkLogicContainerService(findNodeIndexService, _containerRepository),
                idManager,
                masterContainerNodeRepo,
                _mappingParameterRepository,
                variableInfoRepo,
                new StringIndexRepository(),
                new FindNodeValueService(),
                _deviceDescriptionRepository
            );

            var updateUgmContainer = new UpdateUgmContainerService(_deviceModelRepository, _containerRepository, findDescriptorSectionService, _deviceDescriptionRepository);
            // The registration lasts until Handle returns, because of the using declaration. While
            // it is active, every VisualizationResourceRecordCreatedEvent raised during the steps
            // below reaches the additional program files repository.
            using var registered = DomainEvents.RegisterHandler<VisualizationResourceRecordCreatedEvent>(new FilesAddedOnCompilationHandler(_additionalProgramFilesRepository).Handle);

            var buildMasterService = new BuildMasterModbusContainerService(
                _containerRepository, findContainerParameter, new ParameterDescriptorFactory(idManager), _deviceDescriptionRepository
            );
            // The master container is built and its dat file generated first, then the UGM
            // container. The program build afterwards works on the container repository as these
            // steps left it.
            await BuildMasterModbus(
                variableInfo.GetRemoteNetworkVariables(),
                ev.Program,
                buildMasterService,
                _containerRepository,
                masterContainerNodeRepo,
                variableInfo
            ).WithAggregatedExceptions();
            // The UGM container is updated in the repository before its dat file is generated, so
            // the file reflects this update.
            updateUgmContainer.Update();
            await _generateUgmDatFile.Generate().WithAggregatedExceptions();

            await _buildCompilerFilesService.BuildProgram(
                ev.BuilderFacade,
                ev.Program,
                _compiler,
                _containerRepository,
                containerProgramBuilder,
                consistencyService,
                new ParameterDescriptorRepository())
            .WithAggregatedExceptions();

            // With no logic container in the repository this throws, and the data file is not
            // written.
            var containerDescriptor = _containerRepository.LoadLogicContainer() ?? throw new InvalidOperationException();
            await _writeDataToFileService
                .WriteAsync(
                    ev.LogicContainerData,
                    Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, containerDescriptor.Name + ".dat")
                ).WithAggregatedExceptions();
        }

        /// <summary>
        /// Busy input and output areas are read from the repository before any node is added, so
        /// new master nodes can be placed around them. Nodes then accumulate in the node
        /// repository, one or two calls per remote variable. Build receives all of them at once,
        /// and the returned task is the master dat file generation.
        /// </summary>
        private Task BuildMasterModbus(
            IEnumerable<RemoteNetworkVariableInfo> remoteVariables,
            ProgramCode program,
            BuildMasterModbusContainerService buildMasterService,
            IContainerRepository containerRepo,
            IMasterContainerNodeRepository masterContainerNodeRepo,
            DomainLayer.ContainersVer2.IVariableInfoRepository variableInfoRepo)
        {
            var (inputAreaBusy, outputAreaBusy) = _determineBusyInputAndOutputAreas.GetBusyAreas(containerRepo);
            var defineNodes = new AddMasterContainerNodeService(program, masterContainerNodeRepo, inputAreaBusy, outputAreaBusy);

            foreach (var remoteVariable in remoteVariables)
            {
                DefineVariableNodes(remoteVariable, defineNodes, variableInfoRepo);
            }

            buildMasterService.Build(masterContainerNodeRepo.GetAll());
            return _generateMasterDatFile.Generate(
                _deviceModelRepository,
                containerRepo,
                masterContainerNodeRepo,
                variableInfoRepo,
                _deviceDescriptionRepository
            );
        }

        /// <summary>
        /// Each remote variable adds its own nodes first. Its command variable adds further nodes
        /// only when one is found.
        /// </summary>
        private static void DefineVariableNodes(
            RemoteNetworkVariableInfo remoteVariable,
            IAddMasterContainerNodeToRepositoryService defineNodes,
            DomainLayer.ContainersVer2.IVariableInfoRepository variableInfoRepository
        )
        {
            defineNodes.AddByRemoteVariable(remoteVariable);
            // A model that is not a RemoteVariableModel, or a null model, falls back to
            // Guid.Empty. Whenever the lookup returns null, only the variable's own nodes are
            // added.
            var variableAsCommand = (remoteVariable.VariableModel as RemoteVariableModel)
                ?.VariableAsCommand ?? Guid.Empty;
            var variableAsCommandInfo = variableInfoRepository.GetByUniqueId(variableAsCommand);
            if (variableAsCommandInfo == null)
            {
                return;
            }

            defineNodes.AddByVariableAsCommand(variableAsCommandInfo);
        }

        private ISetupConsistenceData CreateConsistencyService(IContainerRepository containerRepository, UniqueIdManager idManager)
        {
            // The ?. stops the search when the family lists no container descriptions, giving null
            // and thus the empty service.
            var setupTypeContainerDescription = _deviceDescriptionRepository
                    .LoadMainDeviceFamily()
                    .ContainerDescriptions?
                    .FirstOrDefault(c => c.Id == (int)ContainerDescriptionIdEnum.SetupConsistenceData);
            if (setupTypeContainerDescription is not null)
            {
                return new SetupConsistenceDataService(
                    setupTypeContainerDescription.Name,
                    containerRepository,
                    idManager
                );
            }
            return new EmptyConsistencyService();
        }

        /// <summary>
        /// A virtual variable aborts compilation with a CompilerException instead of being filtered
        /// out. Any other variable is kept only if it satisfies the non-retain standard
        /// specification.
        /// </summary>
        private static bool FilterVariable(BaseVariableInfo variableInfo)
        {
            if (variableInfo.IsVirtual)
            {
                throw new CompilerException();
            }

            return NotRetainStandardVariableSpecification.Instance.IsSatisfied(variableInfo);
        }
    }
}

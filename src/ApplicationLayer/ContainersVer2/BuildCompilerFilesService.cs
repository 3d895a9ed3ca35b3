/*
 * Turns a program compiled by the containers-ver2 compiler into a stored logic container,
 * visualization, container instances and saved links, in one fixed sequence. BuildProgram loads
 * the logic container descriptor, lets the program builder fill it, stores it on a worker thread
 * and then builds the visualization from that same descriptor. It then sets up consistency data,
 * generates container instances and builds and updates links. Finally it saves the linker items.
 * Each awaited step goes through WithAggregatedExceptions.
 */
using Owen.ProgrammableRelay;
using Owen.Compiling;
using System.Threading.Tasks;
using Owen.ProgrammableRelay.ContainersVer2;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    internal sealed class BuildCompilerFilesService : IBuildCompilerFilesService
    {
        private readonly GenerateContainerInstancesService _containerInstancesService;
        private readonly IAdditionalFileRecordRepository _additionalProgramFilesRepository;
        private readonly IUpdateLinkNodesService _updateLinkNodesService;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
        private readonly IContainerRepository _containerRepository;

        public BuildCompilerFilesService(
            GenerateContainerInstancesService containerInstancesService,
            IAdditionalFileRecordRepository additionalProgramFilesRepository,
            IUpdateLinkNodesService updateLinkNodesService,
            IDeviceDescriptionRepository deviceDescriptionRepository,
            IContainerRepository containerRepository)
        {
            _containerInstancesService = containerInstancesService;
            _additionalProgramFilesRepository = additionalProgramFilesRepository ?? throw new System.ArgumentNullException(nameof(additionalProgramFilesRepository));
            _updateLinkNodesService = updateLinkNodesService;
            _deviceDescriptionRepository = deviceDescriptionRepository;
            _containerRepository = containerRepository;
        }

        public async Task BuildProgram(
            IContainersVer2BuilderFacade builderFacade,
            ProgramCode program,
            ICompiler compiler,
            IContainerRepository containerRepository,
            IProgramBuilder programBuilder,
            ISetupConsistenceData consistencyService,
            IParameterDescriptorRepository parameterDescriptorRepo)
        {
            // Only the containers-ver2 compiler is accepted; any other compiler throws
            // InvalidOperationException with no message.
            if (!(compiler is ContainersVer2Compiler compilerVer2))
            {
                throw new System.InvalidOperationException();
            }
            ContainerDescriptor logicContainerDescriptor = _containerRepository.LoadLogicContainer();

            // The descriptor is built synchronously, so it is complete when the next step stores it.
            programBuilder.BuildLogicContainerDescriptor(program, compilerVer2, logicContainerDescriptor, parameterDescriptorRepo);
            await StoreLogicContainer(logicContainerDescriptor).WithAggregatedExceptions();

            // The visualization is built only after the store has finished, from the same
            // descriptor instance.
            await builderFacade.BuildVisualizationAsync(programBuilder, logicContainerDescriptor).WithAggregatedExceptions();
            consistencyService.SetupConsistenceData(_additionalProgramFilesRepository);
            // Instance generation runs after the consistency data has been set up from the
            // additional file records.
            _containerInstancesService.Generate(_containerRepository);

            // The device families are materialized once into a list and handed to UpdateLinksNode
            // below.
            var deviceFamilies = _deviceDescriptionRepository.LoadAllDevicesFamilies().ToList();

            // Links are built first from inputs and outputs, then from variables, and the
            // link-node update runs after both passes.
            programBuilder.BuildLogicContainerLinksByInputOutput(logicContainerDescriptor);
            programBuilder.BuildLogicContainerLinksByVariables(program);
            programBuilder.UpdateLinksNode(_updateLinkNodesService, deviceFamilies);

            // The linker description items are saved last, after all link steps have run.
            await programBuilder.SaveLinkerDescriptionItems().WithAggregatedExceptions();
        }

        /// <summary>
        /// The repository store runs on the thread pool. FileTemplateNotCreatedException becomes
        /// InvalidOperationException with the LogicFileTemplateNotCreated resource text, and any
        /// other exception faults the task unchanged.
        /// </summary>
        private Task StoreLogicContainer(ContainerDescriptor logicContainerDescriptor)
        {
            return Task.Run(() =>
            {
                try
                {
                    _containerRepository.StoreLogicContainer(logicContainerDescriptor);
                }
                catch (FileTemplateNotCreatedException)
                {
                    throw new System.InvalidOperationException(Resources.LogicFileTemplateNotCreated);
                }
            });
        }
    }
}

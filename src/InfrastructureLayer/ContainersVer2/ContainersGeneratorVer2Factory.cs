using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using Owen.ProgrammableRelay.Helper;

using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// Makes what the compiler of devices with containers builds with: the containers generator, and
    /// for each program a builder facade that collects the links of the logic container anew.
    /// </summary>
    internal sealed class ContainersGeneratorVer2Factory : GeneratorBaseFactory, IComponentsBuilderProvider
    {
        private readonly IGeneratorFacade _generatorFacade;
        private readonly IAdditionalVariableRepository _additionalVariableRepository;

        /// <summary>
        /// The project settings and the main presenter are taken as the other generator factories
        /// take them; the containers generator reads the device only through the generator facade.
        /// </summary>
        public ContainersGeneratorVer2Factory(IGeneratorFacade generatorFacade, IAdditionalVariableRepository additionalVariableRepository,
            IProjectSettingsModelRepository projectSettingsModelRepository, Owen.ProgrammableRelay.Interfaces.IUserInterfaceFacade mainPresenterFacade)
        {
            _generatorFacade = generatorFacade;
            _additionalVariableRepository = additionalVariableRepository;
        }

        protected override Generator Create(DeviceDescription deviceDescription) =>
            new ContainersGeneratorVer2(deviceDescription, _generatorFacade);

        public IContainersVer2BuilderFacade CreateBuilderFacade(ProgramCode program, Device device) =>
            new VisualizationBuilderFacade(program, new LogicContainerLinksRepository(), _additionalVariableRepository);
    }
}

/*
 * Builds a fully wired compiler for one drawing view and its main device. Each call creates fresh
 * per-compiler state and services and combines them with the long-lived repositories the factory
 * holds. CreateCompiler first empties the shared additional-variable repository, then maps each
 * bus position to a device description. It then builds the variable-generation services and the
 * analysis specification around one new compiling-variable repository and hands all of it to the
 * containers compiler. Several services and the compiler share the same location service and
 * compiling-variable repository, so what one records during a compilation is seen by the others.
 * Optional screen analyzers are attached last.
 */
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Helper;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

internal sealed class ContainersCompilerVer2Factory : ICompilerFactory
{
    /// <summary>
    /// These injected collaborators live as long as the factory and are passed into every compiler
    /// it creates, so state held in them outlives a single compilation.
    /// </summary>
    private readonly IFormView _formMain;
    private readonly InfrastructureLayer.ContainersVer2.ContainersGeneratorVer2Factory _generatorFactory;
    private readonly ILinkerDescriptionItemRepository  _linkerDescriptionItemRepository;
    private readonly IAdditionalVariableRepository _additionalVariableRepository;
    private readonly IMappingParameterRepository _mappingParameterRepository;
    private readonly IFunctionRepository _stFunctionRepository;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
    private readonly IContainerTemplateRepository _containerTemplateRepository;
    private readonly IDrawingDocumentRepository _drawingDocumentRepo;

    public ContainersCompilerVer2Factory(IFormView formMain, InfrastructureLayer.ContainersVer2.ContainersGeneratorVer2Factory generatorFactory, ILinkerDescriptionItemRepository linkerDescriptionItemRepository, IAdditionalVariableRepository inputVariableRepository, IMappingParameterRepository mappingParameterRepository, IFunctionRepository stFunctionRepository, IProjectSettingsModelRepository projectSettingsModelRepository, IContainerTemplateRepository containerTemplateRepository, IDrawingDocumentRepository drawingDocumentRepo)
    {
        _formMain = formMain;
        _generatorFactory = generatorFactory;
        _linkerDescriptionItemRepository = linkerDescriptionItemRepository;
        _additionalVariableRepository = inputVariableRepository;
        _mappingParameterRepository = mappingParameterRepository;
        _stFunctionRepository = stFunctionRepository;
        _projectSettingsModelRepository = projectSettingsModelRepository;
        _containerTemplateRepository = containerTemplateRepository;
        _drawingDocumentRepo = drawingDocumentRepo;
    }

    public BaseCompiler CreateCompiler(DrawingView view, DeviceDescription deviceDescription, bool isUpdatesIndicators = true)
    {
        // The generation services built below write into this shared repository, so emptying it
        // keeps additional variables from an earlier compilation out of this one.
        _additionalVariableRepository.Clear();

        // Extension modules are keyed by slot number plus one, so slot 0 becomes bus position 1.
        // Entries of other model types are dropped by OfType, and two modules with the same slot
        // make ToDictionary throw.
        var devices = _projectSettingsModelRepository
            .GetDeviceExtensionModels()
            .OfType<DeviceExtensionModel>()
            .ToDictionary(item => (DevicePositionOnBus)(item.SlotNumber + 1), item => item.DeviceDescription);
        // The main device is stored under None, and Add throws if an extension module already
        // produced that key.
        devices.Add(DevicePositionOnBus.None, deviceDescription);

        // The device-description repository is built from the main device and project settings and
        // is used only by the additional-variable type service below.
        IDeviceDescriptionRepository deviceDescriptionRepository = new DeviceDescriptionRepository(deviceDescription, _projectSettingsModelRepository);
        // It is created fresh for each compiler and shared by the generation services, the "is
        // compiled" specification and the compiler itself, so all of them see one record of
        // compiled variables.
        ICompilingVariableInfoRepository compilingVariableRepo = new CompilingVariableInfoRepository();
        var determineAdditionalVariableType = new DetermineAdditionalVariableTypeService(_containerTemplateRepository,
                                                                                            new Owen.DeviceContainersVer2.FindDescriptorSectionService(),
                                                                                            new FindParameterPropertyService(new Owen.DeviceContainersVer2.FindPropertySectionService()),
                                                                                            deviceDescriptionRepository);
        // All of these services write into the same additional-variable repository, and they are
        // handed to the analyzer in this order.
        var generateElementServices = new IGenerateAdditionalLogicElementsService[]
        {
            new UpdateStorageContainerFromVariable(_additionalVariableRepository),
            new UpdateStorageContainerFromNetworkVariable(_additionalVariableRepository, _mappingParameterRepository),
            new GenerateAdditionalInputOfNetworkVariable(_additionalVariableRepository, determineAdditionalVariableType, compilingVariableRepo, _mappingParameterRepository),
            new GenerateAdditionalOutputOfNetworkVariable(_additionalVariableRepository, compilingVariableRepo, _mappingParameterRepository),
            new GenerateAddititonalInputOfStandardVaraible(_additionalVariableRepository, determineAdditionalVariableType),
            new GenerateAddititonalOutputOfStandardVaraible(_additionalVariableRepository),
            new GenerateAdditionalInputOfRemoteVariable(_additionalVariableRepository, compilingVariableRepo),
            new GenerateAdditionalOutputOfRemoteVariable(_additionalVariableRepository, compilingVariableRepo)
        };

        // This one location service, built over the bus-position map, is shared by the input and
        // output services and by the compiler.
        var inputOutputParameterLocationService = new FindContainerParameterLocationService(devices);
        // On the input side a demultiplexer service is built over an index-range service that uses
        // the same device map.
        var generateMultiplexerOfInputService = new GenerateDemultiplexerOfInputService(new GenerateVariableIndexRangeService(devices), inputOutputParameterLocationService);
        var generateMultiplexerOfOutputsService = new GenerateMultiplexerOfOutputsService(new MultiplexerFactory(), inputOutputParameterLocationService);
        // A variable is selected when it has any external reference, or when it is a remote
        // network variable referenced from a document. In both cases it must not yet be recorded
        // as compiled in compilingVariableRepo.
        IAnalizeVariableService analyze = new AnalizeVariablesWithReferences(generateElementServices,
            new AnalizeVariablesWithExternalReferencesOnly(new AndSpecification<BaseVariableInfo>(new OrSpecification<BaseVariableInfo>(new VariableWithAnyExternalReferences(),
                new AndSpecification<BaseVariableInfo>(new VariableOfTypeSpecification<RemoteNetworkVariableInfo>(), new VariableWithReferenceOfTypeSpecification<VariableReferenceFromDocument>())),
                                                                            new NotSpecification<BaseVariableInfo>(new VariableIsCompiledSpecification(compilingVariableRepo))), null));
        var containersModuleCompiler = new ApplicationLayer.ContainersVer2.ContainersVer2Compiler(view,
                                                                                                  deviceDescription,
                                                                                                  _generatorFactory,
                                                                                                  _formMain,
                                                                                                  inputOutputParameterLocationService,
                                                                                                  _linkerDescriptionItemRepository,
                                                                                                  analyze,
                                                                                                  generateMultiplexerOfInputService,
                                                                                                  generateMultiplexerOfOutputsService,
                                                                                                  compilingVariableRepo,
                                                                                                  _stFunctionRepository,
                                                                                                  _projectSettingsModelRepository,
                                                                                                  _drawingDocumentRepo);

        // The analyzers come from the main form's presenter, and the list is empty when that
        // presenter has no visualization module.
        return containersModuleCompiler.SetAnalyzers(GetAnalyzers(_formMain.Presenter));
    }

    private IEnumerable<DeviceDescription> GetExtensionModuleSystems()
    {
        return _projectSettingsModelRepository
            .GetDeviceExtensionModels()
            .OfType<DeviceExtensionModel>()
            .Select(item => item.DeviceDescription);
    }

    /// <summary>
    /// As an iterator, VisualizationModule is read only when the result is enumerated, not when
    /// GetAnalyzers is called, and it yields at most one AnalyzerManagerScreens.
    /// </summary>
    private static IEnumerable<BaseAnalyzer> GetAnalyzers(FormPresenter mainPresenter)
    {
        if (mainPresenter.VisualizationModule is { } visualizationModule)
        {
            yield return new AnalyzerManagerScreens(visualizationModule);
        }
    }
}

/*
 * Picks which compiler factory to use for a device or for a macro. It holds the repositories that
 * the compiler and generator factories need and passes them on when it builds one. For a project,
 * the choice depends on the container version of the device family. A macro always gets the
 * default factory, whatever device is in use.
 */
using System;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using Owen.ProgrammableRelay.Helper;
using Owen.ProgrammableRelay.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

internal sealed class CompilerFactoryProvider
{
    private readonly IMappingParameterRepository _mappingParameterRepository;
    private readonly IFunctionRepository _stFunctionRepository;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
    private readonly IContainerTemplateRepository _containerTemplateRepository;
    private readonly IDescriptionItemRepository _descriptionItemRepository;
    private readonly IDrawingDocumentRepository _drawingDocumentRepo;

    internal CompilerFactoryProvider(IMappingParameterRepository mappingParameterRepository,
      IFunctionRepository stFunctionRepository,
      IProjectSettingsModelRepository projectSettingsModelRepository,
      IContainerTemplateRepository containerTemplateRepository,
      IDescriptionItemRepository descriptionItemRepository,
      IDrawingDocumentRepository drawingDocumentRepo)
    {
        _mappingParameterRepository = mappingParameterRepository;
        _stFunctionRepository = stFunctionRepository;
        _projectSettingsModelRepository = projectSettingsModelRepository;
        _containerTemplateRepository = containerTemplateRepository;
        _descriptionItemRepository = descriptionItemRepository;
        _drawingDocumentRepo = drawingDocumentRepo;
    }

    /// <summary>
    /// The device family's container version chooses the factory: 2 gives the containers version 2
    /// compiler, 1 the Series200 one, and 0 the default one. Any other value throws
    /// NotSupportedException.
    /// </summary>
    public ICompilerFactory CreateForProject(DeviceDescription deviceDescription,
      MainPresenterFacade mainPresenterFacade, IFormView mainForm, 
      IGeneratorFacade generatorFacade)
    {
        DeviceFamily family = deviceDescription.DeviceFamily;
        return family.VersionContainers switch
        {
            2 => CreateCompilerVer2Factory(mainForm,
                      (ContainersVer2System)family, mainPresenterFacade),
            1 => new Series200CompilerFactory(mainForm,
                      new GeneratorSeries200Factory(mainPresenterFacade),
                               _projectSettingsModelRepository, _drawingDocumentRepo),
            0 => new CompilerDefaultFactory(mainForm,
                      new GeneratorDefaultFactory(generatorFacade),
                      _projectSettingsModelRepository, _drawingDocumentRepo),
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Skips the device check entirely and always builds the default compiler and generator pair.
    /// </summary>
    public ICompilerFactory CreateForMacro(IFormView mainForm, 
      IGeneratorFacade generatorFacade)
    {
        return new CompilerDefaultFactory(mainForm,
                new GeneratorDefaultFactory(generatorFacade),
                _projectSettingsModelRepository, _drawingDocumentRepo);
    }

    private ICompilerFactory CreateCompilerVer2Factory(IFormView mainForm, 
        ContainersVer2System deviceFamily, IUserInterfaceFacade mainPresenterFacade)
    {
        // The generator factory and the compiler factory get this same repository instance, so
        // additional variables added while generating are the ones the compiler sees. The
        // description item repository is wrapped together with the device family for linking.
        var repository = new LogicAdditionalVariableRepository();
        return new ContainersCompilerVer2Factory(mainForm,
          new ContainersGeneratorVer2Factory(mainPresenterFacade.GeneratorFacade,
          repository, _projectSettingsModelRepository, mainPresenterFacade),
          new LinkerDescriptionItemRepository(_descriptionItemRepository,
          deviceFamily), repository, _mappingParameterRepository,
          _stFunctionRepository, _projectSettingsModelRepository,
          _containerTemplateRepository, _drawingDocumentRepo);
    }
}

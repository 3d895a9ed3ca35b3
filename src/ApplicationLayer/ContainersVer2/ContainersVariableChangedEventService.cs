using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// A variable that a mapping parameter maps changed in a project of a device with containers: the containers read so
/// far are read again on their next use, the project's settings have changed, and the program is rebuilt.
/// </summary>
public sealed class ContainersVariableChangedEventService : IVariableChangedEventService
{
    private readonly IFormView _view;
    private readonly IContainerTemplateRepository _containerTemplateRepository;

    public ContainersVariableChangedEventService(IFormView view, DeviceDescription deviceDescription,
        IContainerTemplateRepository containerTemplateRepository, IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        _view = view;
        _containerTemplateRepository = containerTemplateRepository;
    }

    public void VariableChanged()
    {
        _containerTemplateRepository.Clear();
        _view.Presenter.SetModifiedProject();
        _view.SetNeedUpdateProgram();
    }
}

using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// A variable changed in a project of a device whose containers are of the first versions: the containers read so far
/// are read again on their next use, and the program is rebuilt.
/// </summary>
public sealed class DefaultVariableChangedEventService : IVariableChangedEventService
{
    private readonly IFormView _view;
    private readonly IContainerTemplateRepository _containerTemplateRepository;

    public DefaultVariableChangedEventService(IFormView view, DeviceDescription deviceDescription, IContainerTemplateRepository containerTemplateRepository)
    {
        _view = view;
        _containerTemplateRepository = containerTemplateRepository;
    }

    public void VariableChanged()
    {
        _containerTemplateRepository.Clear();
        _view.SetNeedUpdateProgram();
    }
}

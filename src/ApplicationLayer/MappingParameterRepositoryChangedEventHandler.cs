/*
 * Filters variable default-value events: the injected service runs only for an event that was not
 * canceled and whose variable's unique id some mapping parameter maps, so changes to other
 * variables cause no work.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Events;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// The default value of a variable changed, and the mapping parameters map that variable: what follows is the service's.
/// </summary>
public sealed class MappingParameterRepositoryChangedEventHandler : IDomainEventHandler<VariableDefaultValueChangedEvent>
{
    private readonly IMappingParameterRepository _mappingParameterRepository;
    private readonly IVariableChangedEventService _variableChangedEventService;

    public MappingParameterRepositoryChangedEventHandler(IMappingParameterRepository mappingParameterRepository,
        IVariableChangedEventService variableChangedEventService)
    {
        _mappingParameterRepository = mappingParameterRepository;
        _variableChangedEventService = variableChangedEventService;
    }

    public void Handle(VariableDefaultValueChangedEvent @event)
    {
        // Either failing check means no call, so the containers read so far are kept and the
        // program is not marked for rebuilding.
        if (!@event.Canceled && _mappingParameterRepository.ContainsByVariableUniqueId(@event.VariableInfoUId))
            _variableChangedEventService.VariableChanged();
    }
}

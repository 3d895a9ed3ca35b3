using Owen.ProgrammableRelay;
using Owen.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

/// <summary>
/// Создано подключение к ссылке переменной
/// </summary>
public class VariableReferenceFromContainerCreatedEvent : DomainEvent
{
    /// <summary>
    /// Internal; instances are created in this assembly and grouped by
    /// VariableReferenceGroupCreatedEvent.
    /// </summary>
    internal VariableReferenceFromContainerCreatedEvent(string containerName, int parameterUniqueId, 
        ReferenceAction referenceAction, Guid bindingVariableUniqueId)
    {
        ContainerName = containerName;
        ParameterUniqueId = parameterUniqueId;
        ReferenceAction = referenceAction;
        BindingVariableUniqueId = bindingVariableUniqueId;
    }
    /// <summary>
    /// Имя контейнера, в котором создавалась ссылка на переменную
    /// </summary>
    public string ContainerName { get; }
    public int ParameterUniqueId { get; }
    public ReferenceAction ReferenceAction { get; }
    /// <summary>
    /// Уникальный идентификатор привязанной переменной
    /// </summary>
    public Guid BindingVariableUniqueId { get; }
}

/// <summary>
/// Создано событие, что в контейнер созданы ссылки на переменные
/// </summary>
public class VariableReferenceGroupCreatedEvent : DomainEventAsync
{
    public VariableReferenceGroupCreatedEvent(IEnumerable<VariableReferenceFromContainerCreatedEvent> events, DeviceDescription deviceDescription, IVariableInfoRepository variableInfoRepository)
    {
        DeviceDescription = deviceDescription;
        VariableInfoRepository = variableInfoRepository;
        // Copied to an array so the group stays fixed after it is raised.
        Events = events.ToArray();
    }

    /// <summary>
    /// Созданные события
    /// </summary>
    public VariableReferenceFromContainerCreatedEvent[] Events { get; }
    /// <summary>
    /// И описатель устройства, к которому принадлежит контейнер, в котором были созданы ссылки на переменные
    /// </summary>
    public DeviceDescription DeviceDescription { get; }
    public IVariableInfoRepository VariableInfoRepository { get; }
}

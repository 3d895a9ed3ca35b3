using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

/// <summary>
/// Событие о том, что было изменено значение значения параметра
/// </summary>
public sealed class ParameterValueChangedEvent : DomainEvent
{
    public ParameterValueChangedEvent(object newValue, int parameterId)
    {
        NewValue = newValue;
        ParameterId = parameterId;
    }
    public object NewValue { get; }
    /// <summary>
    /// Settable after construction, unlike the other members; false by default.
    /// </summary>
    public bool IsPinTypeChanged { get; set; }
    public int ParameterId { get; }
}

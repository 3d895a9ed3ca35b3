using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

/// <summary>
/// Сетевая переменная была выделена пользователем
/// </summary>
public sealed class NetworkVariableSelectedEvent : DomainEvent
{
    /// <summary>
    /// Internal, so only this assembly raises it.
    /// </summary>
    internal NetworkVariableSelectedEvent(Guid variableInfoUId)
    {
        VariableInfoUId = variableInfoUId;
    }

    /// <summary>
    /// Переменная, по отношению к которой выделена переменная
    /// </summary>
    public Guid VariableInfoUId { get; }
}

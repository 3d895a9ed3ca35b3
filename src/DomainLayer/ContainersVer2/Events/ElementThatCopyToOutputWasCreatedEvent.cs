using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

/// <summary>
/// Создано событие о том, что создан БФ, формирующий выходы модуля для пользователя
/// </summary>
public sealed class ElementThatCopyToOutputWasCreatedEvent : DomainEvent
{
    /// <summary>
    /// Descriptions are copied into a list at creation.
    /// </summary>
    public ElementThatCopyToOutputWasCreatedEvent(BaseVariableInfo destVariable, IEnumerable<NodeThatDescribeVariable> variableDescription)
    {
        UserVariable = destVariable;
        VariableDescriptions = variableDescription.ToList();
    }

    /// <summary>
    /// Переменная на которую влияет БФ
    /// </summary>
    public BaseVariableInfo UserVariable { get; }

    /// <summary>
    /// Описание переменных
    /// </summary>
    public List<NodeThatDescribeVariable> VariableDescriptions { get; }
}

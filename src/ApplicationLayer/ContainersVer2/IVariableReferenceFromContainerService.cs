using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Сервис для работы со ссылками от контейнеров.
/// </summary>
public interface IVariableReferenceFromContainerService {
    /// <summary>
    /// Добавить ссылку на чтение.
    /// </summary>
    /// <param name="variableDescriptorUniqueId">Уникальный идентификатор дескриптора переменной.</param>
    /// <param name="parameter">Параметр.</param>
    /// <param name="deviceInstanceUId">Уникальный идентификатор экземляра устройства.</param>
    void AddReadingReferenceToVariable(System.Guid variableDescriptorUniqueId, ParameterThatLinkedWithVariable parameter, int parameterTypeSize,
        System.Guid deviceInstanceUId);

    /// <summary>
    /// Добавить ссылку на запись.
    /// </summary>
    /// <param name="variableDescriptorUniqueId">Уникальный идентификатор дескриптора переменной.</param>
    /// <param name="parameter">Параметр.</param>
    /// <param name="deviceInstanceUId">Уникальный идентификатор экземляра устройства.</param>
    void AddWritingReferenceToVariable(System.Guid variableDescriptorUniqueId, ParameterThatLinkedWithVariable parameter, int parameterTypeSize,
        System.Guid deviceInstanceUId);

    /// <summary>
    /// Удалить ссылки на переменную.
    /// </summary>
    /// <param name="variableDescriptorUniqueId">Уникальный идентификатор дескриптора переменной.</param>
    /// <param name="parameterUniqueId">Уникальный идентификатор параметра.</param>
    void RemoveVariableReference(System.Guid variableDescriptorUniqueId, int parameterUniqueId);

    /// <summary>
    /// Изменить имя ссылающегося параметра.
    /// </summary>
    /// <param name="parameterName">Новое имя параметра.</param>
    /// <param name="variableDescriptorUniqueId">Уникальный идентификатор дескриптора переменной.</param>
    /// <param name="parameterUniqueId">Уникальный идентификатор параметра.</param>
    void ChangeParameterName(string parameterName, System.Guid variableDescriptorUniqueId, int parameterUniqueId);
}

using System;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс сервиса по изменению ссылок на переменные от визуализации.
/// </summary>
public interface IChangeVariableReferenceFromVisualization {
    /// <summary>
    /// Добавить ссылку на переменную.
    /// </summary>
    /// <param name="variableUId">Уникальный идентификатор переменной.</param>
    /// <param name="reference">Ссылка.</param>
    void AddReference(Guid variableUId, VariableReferenceFromVisualization reference);

    /// <summary>
    /// Удалить ссылку на переменную.
    /// </summary>
    /// <param name="variableUId">Уникальный идентификатор переменной.</param>
    /// <param name="targetUId">Уникальный идентификатор объекта, который ссылается на переменную.</param>
    void RemoveReference(Guid variableUId, Guid targetUId);

    /// <summary>
    /// Изменить путь до переменной в ссылке.
    /// </summary>
    /// <param name="newPath">Новый путь.</param>
    /// <param name="targetUId">Уникальный идентификатор объекта, который ссылается на переменную.</param>
    void ChangeReferencePath(string newPath, Guid targetUId);

    /// <summary>
    /// Изменить действие с переменной в ссылке.
    /// </summary>
    /// <param name="variableUniqueId">Уникальный идентификатор переменной.</param>
    /// <param name="newAction">Новое значение действия с переменной.</param>
    /// <param name="targetUniqueId">Уникальный идентификатор объекта, который ссылается на переменную.</param>
    void ChangeVariableReferenceAction(Guid variableUniqueId, ReferenceAction newAction, Guid targetUniqueId);
}

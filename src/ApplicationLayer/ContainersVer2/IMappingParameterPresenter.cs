using System;
using System.Collections.Generic;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Annotations;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс полей и свойств представления для редактирования свойств проекций.
/// </summary>
public interface IMappingParameterPresenter
{
    /// <summary>
    /// Отобразить свойства <see cref="MappingParameter"/> из репозитория.
    /// </summary>
    /// <param name="parameterData">Данные <see cref="MappingParameter"/>.</param>
    /// <param name="variableUId">Уникальный идентификатор переменной.</param>
    /// <param name="variableType">Тип переменной.</param>
    /// <param name="pathHints">Динамический список вариантов переменной.</param>
    /// <param name="enumValues">Динамический список присоединенных вариантов к dropdownlist</param>
    void ShowMappingParameterProperties([CanBeNull] MappingParameter parameterData, Guid variableUId, VariableType variableType,
        IEnumerable<string> pathHints, IEnumerable<(ushort Value, string Text)> enumValues);

    /// <summary>
    /// Отобразить пустые свойства.
    /// </summary>
    void ShowEmptyPropeties();

    /// <summary>
    /// Refreshes the view for one variable from its current mapping parameter.
    /// </summary>
    void UpdateViewModel(MappingParameter parameter, Guid variableUId);

    /// <summary>
    /// Обновить типы сопоставления для представления.
    /// </summary>
    /// <param name="variableType">Тип переменной.</param>
    /// <param name="variableUId">Уникальный идентификатор выбранной переменной.</param>
    void UpdateMappingTypeCollection(VariableType variableType, Guid variableUId);

    /// <summary>
    /// Отобразить сообщение о том, что дефолтное значение слишком маленькое.
    /// </summary>
    /// <param name="variableName">Имя переменной, для которой слишком маленькое дефолтное значение.</param>
    /// <param name="newDefaultValue">Значение дефолтного числа <see cref="decimal"/>.</param>
    bool ShowDefaultValueErrorDialog(string variableName, string newDefaultValue);
}

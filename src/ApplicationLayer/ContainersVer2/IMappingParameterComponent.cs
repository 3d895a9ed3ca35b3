using System;
using System.Collections.Generic;
using Owen.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс-компонент для формы с отображением элементов <see cref="Jalmenex.DeviceContainersVer2.Entities.MappingParameter"/>.
/// </summary>
public interface IMappingParameterComponent {
    /// <summary>
    /// Отобразить информацию об элементе прокладки по уникальному идентификатору переменной.
    /// </summary>
    void ShowPropertiesByVariableUId(Guid variableUId);

    /// <summary>
    /// Заменить имя для <see cref="MappingParameterCommand"/>.
    /// </summary>
    /// <param name="name">Новое значение.</param>
    /// <param name="variableUId">Уникальный идентификатор переменной.</param>
    void ChangeName(string name, Guid variableUId);

    /// <summary>
    /// Заменить минимум для <see cref="MappingParameterCommand"/>.
    /// </summary>
    /// <param name="minimum">Новое значение.</param>
    /// <param name="variableUId">Уникальный идентификатор переменной.</param>
    /// <param name="formatter">Форматер типа переменной в зависимости от типа свойства.</param>
    void ChangeMinimum(string minimum, Guid variableUId, IVariableTypeFormatter formatter);

    /// <summary>
    /// Заменить максимум для <see cref="MappingParameterCommand"/>.
    /// </summary>
    /// <param name="maximum">Новое значение.</param>
    /// <param name="variableUId">Уникальный идентификатор переменной.</param>
    /// <param name="formatter">Форматер типа переменной в зависимости от типа свойства.</param>
    void ChangeMaximum(string maximum, Guid variableUId, IVariableTypeFormatter formatter);

    /// <summary>
    /// Заменить видимость для <see cref="MappingParameterCommand"/>.
    /// </summary>
    /// <param name="visibility">Новое значение.</param>
    /// <param name="variableUId">Уникальный идентификатор переменной.</param>
    void ChangeVisible(Visibility visibility, Guid variableUId);

    /// <summary>
    /// Заменить доступность для записи для <see cref="MappingParameterCommand"/>.
    /// </summary>
    /// <param name="editable">Новое значение.</param>
    /// <param name="variableUId">Уникальный идентификатор переменной.</param>
    void ChangeEditableByNetwork(Editable editable, Guid variableUId);

    /// <summary>
    /// Заменить архивируемость для <see cref="MappingParameterCommand"/>.
    /// </summary>
    /// <param name="archivable">Новое значение.</param>
    /// <param name="variableUId">Уникальный идентификатор переменной.</param>
    void ChangeArchivable(bool archivable, Guid variableUId);

    /// <summary>
    /// Заменить тип сопоставления для <see cref="MappingParameterCommand"/>.
    /// </summary>
    /// <param name="mappingType">Новое значение.</param>
    /// <param name="variableUId">Уникальный идентификатор переменной.</param>
    /// <param name="formatter">Форматер типа переменной в зависимости от типа свойства.</param>
    /// <param name="refreshViewModel">Для обновления выбранной модели в представлении, так как custom subitem в данном случае неявно создает
    /// значение и пользователю нужно это увидеть.</param>
    /// <returns>Текущий тип сопоставления для <see cref="MappingParameterCommand"/>.</returns>
    MappingTypeEnum ChangeMappingType(MappingTypeEnum mappingType, Guid variableUId, List<(ushort value, string enumValue)> enumValues,
        IVariableTypeFormatter formatter, IRefreshMappingParameterViewModel refreshViewModel);

    /// <summary>
    /// Заменить путь до переменной <see cref="MappingParameterCommand"/> в логическом контейнере.
    /// </summary>
    /// <param name="path">Новый путь.</param>
    /// <param name="variableUId">Уникальный идентификатор переменной.</param>
    /// <returns>Текущий путь для <see cref="MappingParameterCommand"/>.</returns>
    string ChangePath(string path, Guid variableUId);
    /// <summary>
    /// Replaces the enumeration value and text pairs for a variable. The formatter fits values to
    /// the variable type, and refreshViewModel lets the view show the change at once.
    /// </summary>
    void ChangeEnumValues(IEnumerable<(ushort value, string enumValue)> enumValues, Guid variableGuid, IVariableTypeFormatter formatter,
        IRefreshMappingParameterViewModel refreshViewModel);
}

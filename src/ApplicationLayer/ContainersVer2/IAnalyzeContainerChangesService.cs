using System.Collections.Generic;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Сервис для анализа списка изменений из <see cref="IContainerModificator"/> и создания необходимых комманд для заполнения хранилища копию устройства.
/// </summary>
public interface IAnalyzeContainerChangesService {
    /// <summary>
    /// Анализирует список изменений.
    /// </summary>
    /// <param name="differences">Список изменений.</param>
    /// <param name="containerName">Имя контейнера.</param>
    /// <param name="command">Команда для передачи в параметры в модель хранилища копию устройства.</param>
    /// <param name="deviceInstanceUId">Уникальный идентификатор экземпляра устройства.</param>
    IEnumerable<IModelInfo> AnalyzeByContainerDifferences(IEnumerable<DescriptionNodeValue> differences,
        string containerName, IWhenNoContainerChangesCommand command, System.Guid deviceInstanceUId);

    /// <summary>
    /// Анализ на наличие изменения параметра.
    /// </summary>
    void AnalyzeByContainerParameterValue(string newValue, int parameterId, string containerName, string propertyName,
        IWhenNoContainerChangesCommand command, System.Guid deviceInstanceUId,
        ISaveContainerStoreModelsService saveContainerStoreModelsService);
}

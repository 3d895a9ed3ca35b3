using System;
using System.Collections.Generic;
using Owen.DeviceContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс сервиса для сохранения моделей хранилищ в параметры (<see cref="Jalmenex.DeviceContainersVer2.Entities.ModelParameter"/>).
/// </summary>
public interface ISaveContainerStoreModelsService
{
    /// <summary>
    /// Сохранить модели хранилищ.
    /// </summary>
    /// <param name="containerModels">Модели.</param>
    /// <param name="deviceInstanceUId">Уникальный идентификатор экземпляра устройства.</param>
    void Save(IEnumerable<IContainerModel> containerModels, Guid deviceInstanceUId);
}

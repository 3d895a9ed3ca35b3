using System.Collections.Generic;
using Owen.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Сервис для обновления значений в ссылках <see cref="VariableReferenceFromContainer"/>
/// по моделям контейнера <see cref="IContainerModel"/>.
/// </summary>
public interface IUpdateReferenceFromContainerService
{
    /// <summary>
    /// Обновить значения в ссылках по моделям контекйнера.
    /// </summary>
    /// <param name="reference">Ссылка, яначения для обновления.</param>
    /// <param name="storeModels">Хранилища моделей контейнера.</param>
    void UpdateFromStoreModels(VariableReferenceFromContainer reference, IEnumerable<IContainerModel> storeModels);
}

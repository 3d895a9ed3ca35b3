using System.Collections.Generic;
using Owen.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс сервиса для обновления списка связей от <see cref="IParameterDescriptorRepository"/>.
/// </summary>
public interface IUpdateLinkNodesService {
    /// <summary>
    /// Обновить список связей.
    /// </summary>
    /// <param name="linksNode">Список связей.</param>
    /// <param name="containerRepository">Хранилище с создаваемыми контейнерами.</param>
    void Update(IEnumerable<DescriptionItem> linksNode, IContainerRepository containerRepository);
}

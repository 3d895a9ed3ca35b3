using System.Collections.Generic;
using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс сервиса для генерации узлов-каталогов.
/// </summary>
public interface IGenerateNodeCatalogsService
{
    /// <summary>
    /// Генерировать узлы-каталоги для узла параметров на основе репозитория с <see cref="IParameterDescriptor"/>.
    /// </summary>
    /// <param name="parameterDescriptorRepo">Хранилище с <see cref="IParameterDescriptor"/>.</param>
    IEnumerable<DescriptionItem> Generate(IParameterDescriptorRepository parameterDescriptorRepo,
        ProgramCode program);
}

using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс сервиса-заполнителя строчной секции.
/// </summary>
public interface IGenerateStringsSectionService
{
    /// <summary>
    /// Заполнить строчную секцию.
    /// </summary>
    /// <param name="logicContainerDescriptor">Логический контейнер, для которого заполняется строчная секция.</param>
    /// <param name="parameterRepository">Хранилище с <see cref="MappingParameter"/>.</param>
    /// <param name="stringIndexRepository">Хранилище с <see cref="StringIndex"/>.</param>
    void Generate(ContainerDescriptor logicContainerDescriptor, IMappingParameterRepository parameterRepository,
        IStringIndexRepository stringIndexRepository);
}

using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Фабрика для хоста редактора параметров.
/// </summary>
public interface IParameterContainerHostFactory
{
    /// <summary>
    /// Создать настроенный хост.
    /// </summary>
    /// <param name="description">Описание устройства, которое будет его хостом.</param>
    /// <param name="containerNameGenerator">Сервис для генерации имен контейнеров.</param>
    /// <param name="containerParameterPathGenerator">Сервис для генерации пути до параметра в контейнере.</param>
    /// <param name="selectVariableFromContainersService">Сервис, который позволяет получить переменную при помощи контейнерного дерева.</param>
    IParametersContainerModuleHost CreateParameterContainerHost(DeviceDescription description,
        IGenerateContainerNameService containerNameGenerator, IGenerateContainerParameterPathService containerParameterPathGenerator,
        ISelectVariableFromContainersService selectVariableFromContainersService);
}

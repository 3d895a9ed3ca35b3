using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Сервис для настройки прошивки под расширения модуля для работы в тандеме.
/// </summary>
public interface IDeployExtensionModuleTargetService
{
    /// <summary>
    /// Настроить прошивку под расширения модуля для работы в тандеме.
    /// </summary>
    /// <param name="extensionModules">Модули расширений, для которых необходимо создать переменные.</param>
    void DeployByDeviceExtensionModels(IEnumerable<DeviceExtensionModel> extensionModules);
}

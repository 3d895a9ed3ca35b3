using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Chooses the main device target from the dev value string.
/// </summary>
public interface IDeployMainDeviceTargetService
{
    /// <summary>
    /// Определяет какую цель устройства нужно установить.
    /// </summary>
    /// <param name="devValue">Строка с девайсом от которой может зависить фабрика создающая нужную цель.</param>
    /// <returns>Цель устройства.</returns>
    IDeviceTarget DeployByDevValue(string devValue);
}

using System.Threading;

namespace ProgramRelayFBD.Behaviors;

/// <summary>
/// Интерфейс для перезагрузки устройтсва
/// </summary>
internal interface IRebootDeviceStrategy
{
    /// <summary>
    /// Выполняет перезагрузку
    /// </summary>
    /// <param name="wait">Позволяет прервать ожидание перезагрузки</param>
    /// <returns>True если устройство перезагрузилось</returns>
    bool WaitingReboot(Device device, int time, WaitHandle wait = null);
}

using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary> 
/// Сервис чтения версии прошивки устройства.
/// </summary>

public interface IReadDeviceFirmwareVersionService
{
    /// <summary>
    /// Прочитать версию прошивки устройства.
    /// </summary>
    /// <returns>
    /// Версия прошивки устройства.
    /// </returns>
    Task<DomainLayer.FirmwareAggregate.FirmwareVersion> ReadByDevice(IDevice device, string deviceName);
}

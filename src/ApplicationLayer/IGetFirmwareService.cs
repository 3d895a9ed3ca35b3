namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Сервис с прошивками
/// </summary>
public interface IGetFirmwareService
{
    /// <summary>
    /// Looks up firmware by device description.
    /// </summary>
    DomainLayer.FirmwareAggregate.Firmware GetByDeviceDescription(Owen.ProgrammableRelay.DeviceDescription deviceDescription);
}

using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Выбор устройства
/// </summary>
public interface ISelectDeviceService {
    /// <summary>
    /// Показать список типов устройств и выбрать в этой группе
    /// </summary>
    DeviceDescription ByDeviceGroup(DeviceDescription deviceDescription, DeviceDescription selectedDevice);

    /// <summary>
    /// Показать список всех устройств и выбрать в этой группе
    /// </summary>
    DeviceDescription AmongAllDevices(DeviceDescription selectedDevice);
}

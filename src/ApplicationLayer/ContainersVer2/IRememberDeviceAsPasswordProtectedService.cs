using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс сервиса для запоминания устройств, которые имеют пароль, но для них не был запрошен пароль,
/// потому что отсутствовало подключение.
/// </summary>
public interface IRememberDeviceAsPasswordProtectedService {
    /// <summary>
    /// Определить, стоит ли попытаться запросить пароль.
    /// </summary>
    /// <param name="device">Устройство, от которого получена ошибка.</param>
    /// <param name="connecteDeviceDescription">Описание устройства в обьекте, которое <paramref name="device"/>.</param>
    /// <returns>True - если устройство было запомненным, как требующее пароля.</returns>
    bool IsKnownDeviceMayHavePassword(Device device, Owen.ProgrammableRelay.DeviceDescription connecteDeviceDescription);

    /// <summary>
    /// Запомнить устройство, от которого была получена ошибка.
    /// </summary>
    /// <param name="connecteDeviceDescription">Описание устройства в обьекте, который имеет связь.</param>
    /// <param name="device">Устройство, от которого был получен ответ о невозможности подсоединиться из-за неверного пароля.</param>
    /// <param name="checkDevicePassword">Сервис запроса пароля.</param>
    Task<bool> Remember(Owen.ProgrammableRelay.DeviceDescription connecteDeviceDescription, Device device,
        ICheckDevicePasswordService checkDevicePassword);
}

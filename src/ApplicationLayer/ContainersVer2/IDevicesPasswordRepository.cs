namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс хранилища с имеющими пароли устройствами. Позволяет хранить и получать пароли,
/// и запоминать устройства, для которых был получен пароль, чтоб не запроксить его повторно, если попытка
/// подключиться без пароля не прошла.
/// </summary>
public interface IDevicesPasswordRepository
{
    /// <summary>
    /// Сохранить пароль от устройства.
    /// </summary>
    /// <param name="deviceSerialNumber">Серийнйи номер устройства.</param>
    /// <param name="password">Пароль устройства.</param>
    void StorePassword(string deviceSerialNumber, string password);

    /// <summary>
    /// Подгрузить сохраненный пароль устройства, если он имеется.
    /// </summary>
    /// <param name="deviceSerialNumber">Серийный номер устройства.</param>
    /// <returns>Пароль устройства.</returns>
    string LoadPasswordBySerialNumber(string deviceSerialNumber);

    /// <summary>
    /// Определить, может ли устойство иметь пароль. Устройство считается имеющим пароль, если для него был введен пароль
    /// и он оказался верным, а также, если попытка подключиться к устройству без пароля дала ошибку связанную с необходимостью
    /// пароля для подключения.
    /// </summary>
    /// <param name="deviceSerialNumber">Серийный номер устройства.</param>
    bool IsKnownToHavePassword(string deviceSerialNumber);

    /// <summary>
    /// Запомнить устройство как имеющее пароль.
    /// </summary>
    /// <param name="deviceSerialNumber">Серийный номер устройства.</param>
    void RememberAsPasswordProtected(string deviceSerialNumber);
}

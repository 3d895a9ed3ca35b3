using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс сервиса для проверки пароля устройства перед построением копии устройства.
/// </summary>
public interface ICheckDevicePasswordService {
    /// <summary>
    /// Поменять пароль на устройстве.
    /// </summary>
    /// <param name="device">Устройство, для которого нужно поменять пароль.</param>
    /// <param name="newPassword">Новый пароль.</param>
    /// <param name="oldPassword">Старый пароль.</param>
    /// <param name="token">Токен для отмены.</param>
    Task ReplaceDevicePassword(Device device, string newPassword, string oldPassword, CancellationToken token = default);
    /// <summary>
    /// Проверить пароль устройства.
    /// </summary>
    /// <param name="password">Пароль устройства.</param>
    /// <param name="device">Устройство, для которого проверяется пароль.</param>
    /// <param name="token">Токен отмены.</param>
    /// <returns>True - если пароль верна, false - неверный пароль.</returns>
    Task<bool> CheckDevicePassword(string password, IDevice device, CancellationToken token);

    /// <summary>
    /// Получить пароль устройства и при неудаче запросить его у пользователя.
    /// </summary>
    /// <param name="device">Устройство для верификации.</param>
    /// <param name="owner">Форма, в которой запускается сервис.</param>
    /// <param name="token">Токен отмены.</param>
    /// <returns>Пароль устройства.</returns>
    Task<string> GetPasswordFromRepositoryIfExistOrFromUser(IDevice device, IWin32Window owner, CancellationToken token = default);
}

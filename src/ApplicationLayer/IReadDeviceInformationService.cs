using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Сервис для чтения информации о подключенном устройстве с последующим сохранением в проект.
/// </summary>
internal interface IReadDeviceInformationService {
    /// <summary>
    /// Доступен ли экспорт информации в проект.
    /// </summary>
    bool IsExportEnabled { get; }
    /// <summary>
    /// Изображение устройства.
    /// </summary>
    Image Image { get; }
    /// <summary>
    /// Выполнить чтение информации об устройстве и передать строковый список в представление.
    /// </summary>
    /// <returns>Строковый список с информацией об устройстве.</returns>
    Task<IEnumerable<string>> GetDeviceInformation();

    /// <summary>
    /// Выполнить экспорт информации об устройстве в проект.
    /// </summary>
    void ExportToProject();

}

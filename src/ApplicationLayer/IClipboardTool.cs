using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Тулза для обмена данными через буффер обмена
/// </summary>
public interface IClipboardTool {
    /// <summary>
    /// Помещает данныйе в буффер обмена
    /// </summary>
    /// <param name="dataObject">Объект с данными для вставки в буффер</param>
    void SetDataToClipboard(DrawingDataObject dataObject);

    /// <summary>
    /// Получает вставляемые данные из буффера
    /// </summary>
    DrawingDataObject GetDataFromClipboard();

    /// <summary>
    /// Очищает буффер обмена
    /// </summary>
    void Clear();

    /// <summary>
    /// Проверяет, содержит ли буффер обмена данные
    /// </summary>
    bool ContainsData();
}

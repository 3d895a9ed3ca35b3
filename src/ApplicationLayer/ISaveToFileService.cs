using System.Text;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Сервис сохранения файла
/// </summary>
public interface ISaveToFileService {
    /// <summary>
    /// The encoding is optional; null leaves the choice to the implementation.
    /// </summary>
    void SaveTextToFileAs(string text, string fileName, string fileExtension, Encoding encoding = null);
}

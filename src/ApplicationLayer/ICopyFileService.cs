namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Сервис копирования файлов
/// </summary>
public interface ICopyFileService
{
    /// <summary>
    /// Скопировать файл, если его не существует или файлы не идентичны
    /// </summary>
    /// <param name="fileSource">Путь до файла</param>
    /// <param name="directory">Директория, куда скопировать файл</param>
    void CopyIfNotExistOrDifferentLastWriteTime(string fileSource, string directory);
}

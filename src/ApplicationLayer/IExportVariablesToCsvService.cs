using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Выгрузчик списка переменных проекта в CSV файл
/// </summary>
/// <typeparam name="T">Тип переменной</typeparam>
public interface IExportVariablesToCsvService<in T> where T : BaseVariableInfo
{
    /// <summary>
    /// Выгружает переменные в CSV файл
    /// </summary>
    /// <param name="variables">Список переменных</param>
    /// <param name="fileName">Имя файла</param>
    /// <param name="saveFileService">Сервис сохранения файла</param>
    void ExportToFile(IEnumerable<T> variables, string fileName, ISaveToFileService saveFileService);
}

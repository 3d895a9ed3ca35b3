using System;
using System.IO;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс сервиса для чтения из файла.
/// </summary>
public interface IReadFromFileService
{
    /// <summary>
    /// Прочитать файл и выполнить добавленный функционал.
    /// </summary>
    /// <param name="fileName">Пусть до файла.</param>
    /// <param name="action">Пользовательский функционал.</param>
    /// <returns>Задачу.</returns>
    Task Read(string fileName, Func<Stream, Task> action);
    
    /// <summary>
    /// Прочитать файл и выполнить добавленный функционал.
    /// </summary>
    /// <param name="fileName">Пусть до файла.</param>
    /// <param name="action">Пользовательский функционал.</param>
    /// <returns>Задачу однотипного результата.</returns>
    Task<TResult> Read<TResult>(string fileName, Func<Stream, Task<TResult>> action);
}

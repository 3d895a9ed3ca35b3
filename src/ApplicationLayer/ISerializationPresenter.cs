using System.Threading.Tasks;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Сервис сериализации данных
/// </summary>
public interface ISerializationPresenter {
    /// <summary>
    /// Добавить команду десериализации
    /// </summary>
    void AddDeserializationCommand(ICommand command);

    /// <summary>
    /// Выполнить команды десериализации
    /// </summary>
    void ExecuteDeserializeCommands();

    /// <summary>
    /// Сохранить все открытые документы (кроме проекта).
    /// </summary>
    Task SaveAllDocumentsButProject(IMessageStreamOut messageStreamOut);

    /// <summary>
    /// Сохранить проект.
    /// </summary>
    /// <param name="project">Проект.</param>
    /// <param name="saveAs">Флаг сохранения по запросу пользователя 'Сохранить как...'. </param>
    Task SaveProject(DrawingDocument project, bool saveAs);

    /// <summary>
    /// Асинхронное чтение данных из проекта
    /// </summary>
    /// <param name="fileProject">Путь файла</param>
    /// <param name="errorStreamOut">Приёмник ошибок</param>
    Task<IDocument> OpenFileProjectAsync(string fileProject, IMessageAdapter errorStreamOut);
}

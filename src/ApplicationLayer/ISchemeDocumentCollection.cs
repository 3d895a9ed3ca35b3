using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Интерфейс контейнера, содержащего все графические документы в режиме редактора схем
/// </summary>
public interface ISchemeDocumentCollection
{
    /// <summary>
    /// Добавить документ в хранилище
    /// </summary>
    void AddDocumentToSchemeCollection(DrawingDocument document);

    /// <summary>
    /// Удалить документ из хранилища
    /// </summary>
    bool RemoveDocumentFromSchemeCollection(DrawingDocument document);

    /// <summary>
    /// удаляем все графические документы
    /// </summary>
    void ClearSchemeDocumentCollection();
}

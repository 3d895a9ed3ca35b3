using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Фабрика страниц таблицы переменных
/// </summary>
public interface ITablePagesFactory {
    /// <summary>
    /// Создать страницы таблицы переменных для документа
    /// </summary>
    /// <param name="drawing">Документ</param>
    IEnumerable<IVariablesTablePage> Create(DrawingDocument drawing);
}

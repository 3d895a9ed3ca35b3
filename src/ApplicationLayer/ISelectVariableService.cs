using System.Collections.Generic;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer;

using System.Windows.Forms;

/// <summary>
/// Сервис выбора переменной
/// </summary>
public interface ISelectVariableService {
    /// <summary>
    /// Диалоговое окно для выбора переменной из текущего документа
    /// </summary>
    /// <param name="currentVariableInfo">Текущая переменная</param>
    /// <param name="textNullablePage">Текст переменной</param>
    /// <param name="owner">Окно родитель</param>
    /// <param name="pagesFactory">Фабрика истоничников</param>
    VariableInfoBaseDecorator SelectVariableFromCurrentDocument(
        BaseVariableInfo currentVariableInfo,
        string textNullablePage,
        IWin32Window owner = null,
        ITablePagesFactory pagesFactory = null);

    /// <summary>
    /// Диалоговое окно для выбора переменной из проекта
    /// </summary>
    /// <param name="pages">Фабрика истоничников</param>
    /// <param name="currentVariableInfo">Текущая переменная</param>
    /// <param name="textNullablePage">Текст переменной</param>
    /// <param name="owner">Окно родитель</param>
    VariableInfoBaseDecorator SelectVariableFromProjectDocument(IEnumerable<IVariablesTablePage> pages,
        BaseVariableInfo currentVariableInfo, string textNullablePage, IWin32Window owner = null);
}

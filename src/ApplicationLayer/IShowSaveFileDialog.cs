using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Диалог сохранения файла
/// </summary>
public interface IShowSaveFileDialog
{
    /// <summary>
    /// Показать диалог
    /// </summary>
    /// <param name="title">Заголовок</param>
    /// <param name="filter">Фильтр</param>
    /// <param name="filterIndex">Индекс фильтра</param>
    /// <param name="owner">Окно родитель</param>
    string Show(string title, string filter, int filterIndex, IWin32Window owner);
}

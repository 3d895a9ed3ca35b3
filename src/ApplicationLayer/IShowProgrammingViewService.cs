using System;
using System.Windows.Forms;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Сервис отображения окна отображения процесса прошивки
/// </summary>
public interface IShowProgrammingViewService
{
    /// <summary>
    /// Отображения окна отображения процесса прошивки
    /// </summary>
    /// <param name="text">Заголовок формы</param>
    /// <param name="content">Содержимое</param>
    /// <param name="showAction">Действие, которое нужно выполнить</param>
    /// <param name="owner">Родительское окно</param>
    DialogResult ShowDialog(string text, string content,
        Action<IProgrammingView> showAction, IWin32Window owner);
}

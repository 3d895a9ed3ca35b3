using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Nevron.Diagram;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Представление библиотечного редактора
/// </summary>
public interface ILibraryPresenter {
    /// <summary>
    /// Обновить страницу с функциями
    /// </summary>
    void UpdateStFunctionsTab();

    /// <summary>
    /// Пройти по всем документам и поискать документы, использующие данную макровставку
    /// </summary>
    IEnumerable<NDrawingDocument> FindMacroUsages(Guid macroUId);

    /// <summary>
    /// Добавить экземпляр макровставки
    /// </summary>
    void AddMacroInstance(Macro macro);

    /// <summary>
    /// Отобразить состояние прогресса
    /// </summary>
    void ShowProgress(int? maxValue = null);

    /// <summary>
    /// Скрыть состояние прогресса
    /// </summary>
    void HideProgress();

    /// <summary>
    /// Отрисовка состояния прогресса
    /// </summary>
    void ReportProgress(int value);

    /// <summary>
    /// Отобразить диалоговое окно с сообщением что выявлено использование функции в библиотеке
    /// </summary>
    DialogResult ShowFunctionUsedDialog();
}

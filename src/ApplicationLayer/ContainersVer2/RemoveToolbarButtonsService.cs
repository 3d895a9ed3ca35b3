using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Remove toolbar buttons service.
    /// </summary>
    internal sealed class RemoveToolbarButtonsService
    {
        /// <summary>
        /// Убирает кнопки с панели инструментов на заданной вкладке.
        /// </summary>
        /// <param name="toolbarCommands">Команды для кнопок с информацией о вкладке</param>
        /// <param name="mainView">Отображение главного окна программы</param>
        /// <exception cref="System.InvalidOperationException">ToolbarCommands</exception>
        public void RemoveFromMainView(IToolbarCommandCollection toolbarCommands, IFormView mainView)
        {
            // Every tab named in the collection must have a toolbar; a missing one throws and
            // leaves the earlier commands already removed.
            foreach (var (_, command, tabName) in toolbarCommands)
            {
                var toolBar = mainView.GetToolbarByName(tabName) ?? throw new InvalidOperationException();
                toolBar.Commands.Remove(command);
            }
        }
    }
}

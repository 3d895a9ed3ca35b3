namespace ProgramRelayFBD.ApplicationLayer;

using System.Collections.Generic;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using System.Windows.Forms;

/// <summary>
/// Представляет инструмент для отображения контекстного меню переменной в списке переменных
/// </summary>
/// <remarks>
/// Инструмент представляет собой паттерн состояния.
/// Поскольку следует предусмотреть определенные режимы работы, соответствующие сценариям выполнения для сервиса выбора переменной,
/// которые отличны от выделенных, но для которых также необходим вывод контекстного меню.
/// </remarks>
internal class VariableListContextMenuTool
{
    /// <summary>
    /// The current state decides which commands the menu shows; the tool starts in the edit state.
    /// </summary>
    private IVariableListContextMenuToolState _state;

    public VariableListContextMenuTool()
    {
        _state = EditVariableListContextMenuToolState.Instance;
    }

    internal void ChangeState(IVariableListContextMenuToolState state)
    {
        _state = state;
    }

    internal void ShowContextMenu(BaseVariableInfo info, ISelectVariableService service)
    {
        var contextCommands = _state.GetContextCommands(info, service).ToArray();

        // No commands means no menu is shown.
        if (contextCommands.Any() is false)
        {
            return;
        }

        using (var command = new NContextMenu())
        {
            command.Commands.AddRange(contextCommands);

            // Show must return before the menu is disposed by the using block.
            command.Show(Control.MousePosition);
        }

        // Commands are disposed after the menu, which does not dispose the commands it was given.
        foreach (var contextCommand in contextCommands)
        {
            contextCommand.Dispose();
        }
    }
}

namespace ProgramRelayFBD.ApplicationLayer;

using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;

/// <summary>
/// Представляет класс, предназначенный для выполнения сервиса обновления панели инструментов в соответствии с логикой приложения ProgramRelayFBD
/// </summary>
/// <remarks>
/// Класс представляет сервис обновления панели инструментов в соответствии с логикой приложения ProgramRelayFBD
/// </remarks>
internal sealed class UpdateToolbarService
{
    /// <summary>
    /// Holds frozen states; a frozen value can only force disabled, never enabled, because it is
    /// combined with AND.
    /// </summary>
    private readonly Dictionary<NCommandContext, bool> _freezedCommandContexts;
    private readonly Dictionary<NCommand, bool> _freezedCommands;

    /// <summary>
    /// Инициализация нового объекта <see cref="UpdateToolbarService"/>
    /// </summary>
    public UpdateToolbarService()
    {
        _freezedCommandContexts = new Dictionary<NCommandContext, bool>();
        _freezedCommands = new Dictionary<NCommand, bool>();
    }

    /// <summary>
    /// Блокирует состояние контекста команды на определенном состоянии
    /// </summary>
    /// <param name="context">контекст команды</param>
    /// <param name="enabled">состояние контекста команды</param>
    public void FreezeCommandContextState(NCommandContext context, bool enabled)
    {
        // Freezing again replaces the earlier frozen value for the same context.
        _freezedCommandContexts[context] = enabled;
    }

    /// <summary>
    /// Разблокирует состояние контекста команды
    /// </summary>
    /// <param name="context">контекст команды</param>
    public void UnfreezeCommandContextState(NCommandContext context)
    {
        // Unfreezing a context that is not frozen does nothing.
        _freezedCommandContexts.Remove(context);
    }

    /// <summary>
    /// Блокирует состояние команды на определенном состоянии
    /// </summary>
    /// <param name="command">команда</param>
    /// <param name="enabled">состояние команды</param>
    public void FreezeCommandState(NCommand command, bool enabled)
    {
        _freezedCommands[command] = enabled;
    }

    /// <summary>
    /// Разблокирует состояние команды
    /// </summary>
    /// <param name="command">команда</param>
    public void UnfreezeCommandState(NCommand command)
    {
        _freezedCommands.Remove(command);
    }

    /// <summary>
    /// Обновляет состояния контекста команд с учетом заблокированных состояний доступности запуска
    /// </summary>
    /// <param name="commandContextStates">состояния контекста команд</param>
    public void UpdateCommandContextEnabledStates(
        IEnumerable<(NCommandContext commandContext, bool enabled)> commandContextStates)
    {
        foreach (var (commandContext, enabled) in commandContextStates)
        {
            // A frozen true leaves the requested state as is; a frozen false keeps the context
            // disabled whatever is requested.
            var rightValue = _freezedCommandContexts.TryGetValue(commandContext, out var freezeState) ? freezeState && enabled : enabled;

            // The state is written only when it changes, which avoids needless updates to the
            // control.
            if (commandContext.GetEnabled() == rightValue)
            {
                continue;
            }

            commandContext.SetEnabled(rightValue);
        }
    }

    /// <summary>
    /// Обновляет состояния команд с учетом заблокированных состояний доступности запуска
    /// </summary>
    /// <param name="commandStates">состояния команд</param>
    public void UpdateCommandEnabledStates(IEnumerable<(NCommand command, bool enabled)> commandStates)
    {
        foreach (var (command, enabled) in commandStates)
        {
            // Same rule as for contexts: the frozen state AND the requested state.
            var rightValue = _freezedCommands.TryGetValue(command, out var freezeState) ? freezeState && enabled : enabled;

            if (command.Enabled == rightValue)
            {
                continue;
            }

            command.Enabled = rightValue;
        }
    }

    /// <summary>
    /// Обновляет состояния проверки контекста команд
    /// </summary>
    /// <param name="commandContextStates">состояния контекста команд</param>
    public void UpdateCommandContextCheckStates(IEnumerable<(NCommandContext commandContext, bool enabled)> commandContextStates)
    {
        // Checked states are not affected by freezing; they are applied as requested.
        foreach (var (commandContext, enabled) in commandContextStates)
        {
            if (commandContext.GetChecked() == enabled)
            {
                continue;
            }

            commandContext.SetChecked(enabled);
        }
    }

    /// <summary>
    /// Обновляет состояния проверки команд
    /// </summary>
    /// <param name="commandStates">состояния команд</param>
    public void UpdateCommandCheckStates(IEnumerable<(NCommand command, bool enabled)> commandStates)
    {
        foreach (var (command, enabled) in commandStates)
        {
            if (command.Checked == enabled)
            {
                continue;
            }

            command.Checked = enabled;
        }
    }
}

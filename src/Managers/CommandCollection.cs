using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.Managers
{
    /// <summary>
    /// Команды окна, состояние которых (доступность, отметка) обновляет <see cref="CommandManager"/>.
    /// </summary>
    public sealed class CommandCollection : Collection<NCommand>
    {
        /// <param name="disposeCommands">Освобождать ли команды, когда набор снимается с учёта.</param>
        public CommandCollection(bool disposeCommands)
        {
            DisposeCommands = disposeCommands;
        }

        /// <param name="disposeCommands">Освобождать ли команды, когда набор снимается с учёта.</param>
        /// <param name="commands">Команды набора.</param>
        public CommandCollection(bool disposeCommands, IEnumerable<NCommand> commands)
            : this(disposeCommands)
        {
            if (commands == null) throw new ArgumentNullException(nameof(commands));
            foreach (var command in commands)
                Add(command);
        }

        /// <summary>
        /// Освобождать ли команды, когда набор снимается с учёта.
        /// </summary>
        public bool DisposeCommands { get; }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.Managers
{
    /// <summary>
    /// Держит наборы команд окон и, пока приложение простаивает, обновляет их состояние:
    /// для каждого набора вызывается действие, с которым он был зарегистрирован.
    /// </summary>
    public sealed class CommandManager
    {
        private readonly List<KeyValuePair<CommandCollection, Action<CommandCollection>>> _collections =
            new List<KeyValuePair<CommandCollection, Action<CommandCollection>>>();

        public CommandManager()
        {
            Application.Idle += (sender, e) => UpdateCommands();
        }

        /// <summary>
        /// Ставит набор команд на учёт.
        /// </summary>
        /// <param name="collection">Набор команд.</param>
        /// <param name="update">Обновляет состояние команд набора.</param>
        public void AddCollection(CommandCollection collection, Action<CommandCollection> update)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            if (update == null) throw new ArgumentNullException(nameof(update));
            _collections.Add(new KeyValuePair<CommandCollection, Action<CommandCollection>>(collection, update));
        }

        /// <summary>
        /// Снимает набор команд с учёта.
        /// </summary>
        public void RemoveCollection(CommandCollection collection)
        {
            if (_collections.RemoveAll(item => ReferenceEquals(item.Key, collection)) > 0 && collection.DisposeCommands)
            {
                foreach (var command in collection)
                    command.Dispose();
            }
        }

        /// <summary>
        /// Ставит на учёт команды одним набором.
        /// </summary>
        /// <param name="commands">Команды.</param>
        /// <param name="update">Обновляет состояние команд.</param>
        public CommandCollection RegisterCommands(IEnumerable<NCommand> commands, Action<CommandCollection> update)
        {
            var collection = new CommandCollection(false, commands);
            AddCollection(collection, update);
            return collection;
        }

        /// <summary>
        /// Снимает с учёта наборы, в которых есть хотя бы одна из команд.
        /// </summary>
        public void DeregisterCommands(IEnumerable<NCommand> commands)
        {
            if (commands == null) throw new ArgumentNullException(nameof(commands));
            var removed = new HashSet<NCommand>(commands);
            foreach (var collection in _collections.Select(item => item.Key).Where(item => item.Any(removed.Contains)).ToList())
                RemoveCollection(collection);
        }

        /// <summary>
        /// Обновляет состояние команд всех наборов.
        /// </summary>
        public void UpdateCommands()
        {
            // A handler may add or remove collections, so the loop runs over a copy.
            foreach (var item in _collections.ToArray())
                item.Value(item.Key);
        }
    }
}

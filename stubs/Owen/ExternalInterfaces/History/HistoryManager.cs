// Stand-in for the maker's undo history (Owen.ExternalInterfaces): recorded commands, groups and the manager that undoes and redoes them.
using Nevron.Dom;
using Owen.ExternalInterfaces.History;
using Owen.ExternalInterfaces.Interfaces;
using System.Windows.Forms;

namespace Owen.ExternalInterfaces
{
    /// <summary>A change that has been made and can be taken back (UnExecute) and made again (Execute).</summary>
    public interface IHistoryCommand
    {
        bool Execute();

        bool UnExecute();
    }

    /// <summary>State that an object saves before it leaves a document and takes back when it returns.</summary>
    [Serializable]
    public class StateMemento
    {
        public Stack<object> Values { get; } = new Stack<object>();
    }

    /// <summary>An object whose state a <see cref="StateMemento"/> can save and restore.</summary>
    public interface IMementoOriginator
    {
        StateMemento CreateStateMemento();

        void SetStateMemento(StateMemento memento);
    }

    /// <summary>
    /// The history of a document: the changes it records can be undone and redone. Changes recorded while a
    /// transaction is open go into that transaction's group, which becomes one step when it is committed.
    /// Nothing is recorded while the history is stopped or paused, nor while it undoes or redoes. As a document
    /// service it is found by its type and started, stopped, paused and resumed with the document's other services.
    /// </summary>
    public class HistoryManager : IHistoryService, INService, IDisposable
    {
        private readonly Stack<IHistoryCommand> _undo = new Stack<IHistoryCommand>();
        private readonly Stack<IHistoryCommand> _redo = new Stack<IHistoryCommand>();
        private readonly Stack<GroupAction> _groups = new Stack<GroupAction>();
        private bool _started = true;
        private int _pauses;

        /// <summary>True while changes are recorded: started and not paused.</summary>
        public bool Recorded => _started && _pauses == 0;

        /// <summary>True while a transaction is open.</summary>
        public bool StartedGroup => _groups.Count > 0;

        public void Record(IHistoryCommand command)
        {
            if (!Recorded || command == null)
            {
                return;
            }
            if (StartedGroup)
            {
                _groups.Peek().Add(command);
            }
            else
            {
                _undo.Push(command);
                _redo.Clear();
            }
        }

        /// <summary>Records the command that <paramref name="createCommand"/> makes, which is made only while recording.</summary>
        public void Record(Func<IHistoryCommand> createCommand)
        {
            if (Recorded)
            {
                Record(createCommand());
            }
        }

        /// <summary>
        /// Opens a transaction: what is recorded until <see cref="Commit"/> is undone as one step. A transaction that its opener
        /// leaves open ends with the user's action: it is committed once the program is idle with no mouse button held.
        /// </summary>
        public void StartTransaction(GroupAction group)
        {
            if (!Recorded)
            {
                return;
            }
            if (!StartedGroup)
            {
                Application.Idle += CommitWhenActionEnds;
            }
            _groups.Push(group);
        }

        private void CommitWhenActionEnds(object sender, EventArgs e)
        {
            if (Control.MouseButtons != MouseButtons.None)
            {
                return;
            }
            Application.Idle -= CommitWhenActionEnds;
            while (StartedGroup)
            {
                Commit();
            }
        }

        /// <summary>Opens a transaction with the group that <paramref name="createGroup"/> makes, which is made only while recording.</summary>
        public void StartTransaction(Func<GroupAction> createGroup)
        {
            if (Recorded)
            {
                StartTransaction(createGroup());
            }
        }

        /// <summary>Closes the open transaction; its group becomes one step, or one part of the enclosing group.</summary>
        public void Commit()
        {
            if (!StartedGroup)
            {
                return;
            }
            var group = _groups.Pop();
            if (group.Count == 0)
            {
                return;
            }
            if (StartedGroup)
            {
                _groups.Peek().Add(group);
            }
            else
            {
                _undo.Push(group);
                _redo.Clear();
            }
        }

        /// <summary>Closes the open transaction and takes back what it recorded.</summary>
        public void Rollback()
        {
            if (StartedGroup)
            {
                var group = _groups.Pop();
                Replay(() => group.UnExecute());
            }
        }

        public void Pause() => _pauses++;

        public void Resume() => _pauses = Math.Max(0, _pauses - 1);

        public void Start()
        {
            _started = true;
            _pauses = 0;
        }

        public void Stop() => _started = false;

        public void Restart()
        {
            Reset();
            Start();
        }

        public string Name { get; set; } = nameof(HistoryManager);

        public ServiceStatus Status => !_started ? ServiceStatus.Stopped : _pauses > 0 ? ServiceStatus.Paused : ServiceStatus.Started;

        public object ProvideReference(Type referenceType) => referenceType.IsInstanceOfType(this) ? this : null;

        /// <summary>Forgets every step and open transaction.</summary>
        public void Reset()
        {
            _undo.Clear();
            _redo.Clear();
            _groups.Clear();
        }

        public bool CanUndo() => _undo.Count > 0 && !StartedGroup;

        public bool CanRedo() => _redo.Count > 0 && !StartedGroup;

        public void Undo()
        {
            if (CanUndo())
            {
                var command = _undo.Pop();
                Replay(() => command.UnExecute());
                _redo.Push(command);
            }
        }

        public void Redo()
        {
            if (CanRedo())
            {
                var command = _redo.Pop();
                Replay(() => command.Execute());
                _undo.Push(command);
            }
        }

        public void Dispose() => Reset();

        private void Replay(Func<bool> action)
        {
            Pause();
            try
            {
                action();
            }
            finally
            {
                Resume();
            }
        }
    }
}

namespace Owen.ExternalInterfaces.Interfaces
{
    /// <summary>The undo history of a document, as the menus see it.</summary>
    public interface IHistoryService
    {
        bool CanUndo();

        bool CanRedo();

        void Undo();

        void Redo();
    }
}

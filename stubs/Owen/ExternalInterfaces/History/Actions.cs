// Stand-in for the maker's undo history commands (Owen.ExternalInterfaces.History): groups, property changes and insertions.
using System.Reflection;
using Nevron.Diagram;
using Nevron.Dom;

namespace Owen.ExternalInterfaces.History
{
    /// <summary>Several commands undone and redone as one step: undone in reverse order, redone in order.</summary>
    public class GroupAction : IHistoryCommand
    {
        private readonly List<IHistoryCommand> _commands = new List<IHistoryCommand>();

        public GroupAction(string name, object document)
        {
            Name = name;
            Document = document;
        }

        public string Name { get; }

        /// <summary>The document the changes were made in.</summary>
        public object Document { get; }

        public int Count => _commands.Count;

        public void Add(IHistoryCommand command) => _commands.Add(command);

        public bool Execute() => _commands.Aggregate(true, (result, command) => command.Execute() && result);

        public bool UnExecute() => Enumerable.Reverse(_commands).Aggregate(true, (result, command) => command.UnExecute() && result);

        public override string ToString() => Name;
    }

    /// <summary>A property and the value it had.</summary>
    public class StateProperty
    {
        public StateProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    /// <summary>
    /// A property change, recorded with the value before it: undoing sets that value back and keeps the one it
    /// replaces, redoing sets that one again. With a document that is refreshed, its views are redrawn after each.
    /// </summary>
    public class PropertyChangedAction : IHistoryCommand
    {
        private readonly object _target;
        private readonly StateProperty _state;
        private readonly NDocument _document;
        private readonly bool _refreshDocument;
        private object _valueAfter;

        public PropertyChangedAction(object target, StateProperty state)
        {
            _target = target;
            _state = state;
        }

        public PropertyChangedAction(object target, StateProperty state, NDocument document, bool refreshDocument) : this(target, state)
        {
            _document = document;
            _refreshDocument = refreshDocument;
        }

        public bool Execute() => Apply(_valueAfter);

        public bool UnExecute()
        {
            _valueAfter = Property.GetValue(_target, null);
            return Apply(_state.Value);
        }

        private PropertyInfo Property =>
            _target.GetType().GetProperty(_state.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?? throw new InvalidOperationException($"'{_target.GetType().Name}' has no property '{_state.Name}'.");

        private bool Apply(object value)
        {
            Property.SetValue(_target, value, null);
            if (_refreshDocument)
            {
                _document?.SmartRefreshAllViews();
            }
            return true;
        }
    }

    /// <summary>A node inserted into a container: undoing takes it out, redoing puts it back.</summary>
    public abstract class InsertedCommand : IHistoryCommand
    {
        protected readonly INNode node;
        protected readonly NDiagramElementContainer container;

        protected InsertedCommand(INNode node, NDiagramElementContainer container)
        {
            this.node = node;
            this.container = container;
        }

        public virtual bool Execute()
        {
            if (node.ParentNode != null)
            {
                return false;
            }
            container.AddChild(node);
            return true;
        }

        public virtual bool UnExecute()
        {
            if (node.ParentNode == null)
            {
                return false;
            }
            container.RemoveChild(node);
            return true;
        }
    }
}

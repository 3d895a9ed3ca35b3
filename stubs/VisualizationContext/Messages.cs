// Stand-in for the visualization add-on's message contract (VisualizationContext.Messages): links between screen elements and variables.
using CommandProcessor;

namespace VisualizationContext.Messages
{
    /// <summary>
    /// Which way a screen element's property and a variable exchange values.
    /// </summary>
    public enum VariableBindingDirection
    {
        In,
        Out,
        InputOutput
    }

    /// <summary>
    /// Path from a screen to an element's property, one name a step.
    /// </summary>
    public sealed class ElementPropertyPath
    {
        public ElementPropertyPath(IReadOnlyList<string> steps)
        {
            Steps = steps;
        }

        public IReadOnlyList<string> Steps { get; }

        /// <summary>
        /// The steps joined by the separator.
        /// </summary>
        public string GetPath(string separator)
        {
            return string.Join(separator, Steps);
        }
    }
}

namespace VisualizationContext.Messages.Commands
{
    /// <summary>
    /// Runs the command of a button that the visualization put on the simulation toolbar.
    /// </summary>
    public sealed class ExecuteToolbarCommand : Command
    {
        public ExecuteToolbarCommand(Guid commandUId)
        {
            CommandUId = commandUId;
        }

        public Guid CommandUId { get; }
    }
}

namespace VisualizationContext.Messages.Events
{
    public sealed class VariableLinkedEvent : Event
    {
        public VariableLinkedEvent(Guid variableUniqueId, Guid targetUniqueId, ElementPropertyPath targetPath,
            VariableBindingDirection bindingDirection)
        {
            VariableUniqueId = variableUniqueId;
            TargetUniqueId = targetUniqueId;
            TargetPath = targetPath;
            BindingDirection = bindingDirection;
        }

        public Guid VariableUniqueId { get; }

        public Guid TargetUniqueId { get; }

        public ElementPropertyPath TargetPath { get; }

        public VariableBindingDirection BindingDirection { get; }
    }

    public sealed class VariableUnlinkedEvent : Event
    {
        public VariableUnlinkedEvent(Guid variableUniqueId, Guid targetUniqueId)
        {
            VariableUniqueId = variableUniqueId;
            TargetUniqueId = targetUniqueId;
        }

        public Guid VariableUniqueId { get; }

        public Guid TargetUniqueId { get; }
    }

    public sealed class VariableReferenceActionChangedEvent : Event
    {
        public VariableReferenceActionChangedEvent(Guid variableUniqueId, Guid targetUniqueId,
            VariableBindingDirection bindingDirection)
        {
            VariableUniqueId = variableUniqueId;
            TargetUniqueId = targetUniqueId;
            BindingDirection = bindingDirection;
        }

        public Guid VariableUniqueId { get; }

        public Guid TargetUniqueId { get; }

        public VariableBindingDirection BindingDirection { get; }
    }

    /// <summary>
    /// The element that a variable is linked to moved, so the path to its property changed.
    /// </summary>
    public sealed class ElementPropertyPathChangedEvent : Event
    {
        public ElementPropertyPathChangedEvent(Guid targetUniqueId, ElementPropertyPath targetPath)
        {
            TargetUniqueId = targetUniqueId;
            TargetPath = targetPath;
        }

        public Guid TargetUniqueId { get; }

        public ElementPropertyPath TargetPath { get; }

        /// <summary>
        /// The new path with its steps joined by the separator.
        /// </summary>
        public string GetTargetPath(string separator)
        {
            return TargetPath.GetPath(separator);
        }
    }
}

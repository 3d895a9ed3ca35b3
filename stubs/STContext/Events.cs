// Stand-in for the structured-text add-on's events (STContext.Messages.Events).
using CommandProcessor;
using STContext.Messages;

namespace STContext.Messages.Events
{
    public sealed class FunctionChangedEvent : Event
    {
        public FunctionChangedEvent(Function function)
        {
            Function = function;
        }

        public Function Function { get; }
    }

    public sealed class NeedToOpenFunctionEvent : Event
    {
        public NeedToOpenFunctionEvent(Guid functionId)
        {
            FunctionId = functionId;
        }

        public Guid FunctionId { get; }
    }

    /// <summary>
    /// Undo became possible or impossible in the function's editor.
    /// </summary>
    public sealed class AvailabilityOfUndoChangedEvent : Event
    {
        public AvailabilityOfUndoChangedEvent(Guid functionId, bool isAvailable)
        {
            FunctionId = functionId;
            IsAvailable = isAvailable;
        }

        public Guid FunctionId { get; }

        public bool IsAvailable { get; }
    }

    /// <summary>
    /// Redo became possible or impossible in the function's editor.
    /// </summary>
    public sealed class AvailabilityOfRedoChangedEvent : Event
    {
        public AvailabilityOfRedoChangedEvent(Guid functionId, bool isAvailable)
        {
            FunctionId = functionId;
            IsAvailable = isAvailable;
        }

        public Guid FunctionId { get; }

        public bool IsAvailable { get; }
    }
}

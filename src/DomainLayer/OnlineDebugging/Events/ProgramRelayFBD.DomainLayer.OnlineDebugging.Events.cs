/*
 * Domain events for online debugging, each a sealed DomainEvent subclass whose data is set once in
 * its constructor and exposed read-only. Four carry the IOnlineDebuggingSchemeView involved and
 * DebugValueWasAddedToRepositoryEvent carries the affected ShapeValue. DeviceDataNotReadyEvent and
 * its members are internal, so only this assembly can create it or read its view.
 */
using Owen.General;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.Simulation;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging.Events
{
    public sealed class DebugValueWasAddedToRepositoryEvent : DomainEvent
    {
        public ShapeValue PinShape { get; }

        public DebugValueWasAddedToRepositoryEvent(ShapeValue pinShape)
        {
            PinShape = pinShape;
        }
    }

    internal sealed class DeviceDataNotReadyEvent : DomainEvent
    {
        internal IOnlineDebuggingSchemeView DebuggingSchemeView { get; }

        internal DeviceDataNotReadyEvent(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            DebuggingSchemeView = debuggingSchemeView;
        }
    }

    public sealed class DeviceNotAnsweredEvent : DomainEvent
    {
        public IOnlineDebuggingSchemeView DebuggingSchemeView { get; }

        public DeviceNotAnsweredEvent(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            DebuggingSchemeView = debuggingSchemeView;
        }
    }

    public sealed class DeviceWasRestartedEvent : DomainEvent
    {
        public IOnlineDebuggingSchemeView DebuggingSchemeView { get; }

        public DeviceWasRestartedEvent(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            DebuggingSchemeView = debuggingSchemeView;
        }
    }

    /// <summary>
    /// Adds no members to DomainEvent, so whoever receives it gets no pin shape or view with it.
    /// </summary>
    public sealed class FixDebugValueWasRemovedFromRepositoryEvent : DomainEvent
    {
    }

    public sealed class ProgramWasDisabledEvent : DomainEvent
    {

        public ProgramWasDisabledEvent(IOnlineDebuggingSchemeView debuggingSchemeView)
        {
            DebuggingSchemeView = debuggingSchemeView;
        }

        public IOnlineDebuggingSchemeView DebuggingSchemeView { get; }
    }
}

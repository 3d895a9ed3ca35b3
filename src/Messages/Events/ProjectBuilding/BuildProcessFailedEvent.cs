/*
 * Published when a build fails, carrying the error text.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.ProjectBuilding
{
    public sealed class BuildProcessFailedEvent : Event
    {
        public string Message { get; }

        public BuildProcessFailedEvent(string message)
        {
            Message = message;
        }
    }
}

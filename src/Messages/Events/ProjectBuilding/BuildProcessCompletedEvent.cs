/*
 * Published when a build completes, carrying the frame bytes.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.ProjectBuilding
{
    public sealed class BuildProcessCompletedEvent : Event
    {
        public byte[] Data { get; }

        public BuildProcessCompletedEvent(byte[] data)
        {
            Data = data;
        }
    }
}

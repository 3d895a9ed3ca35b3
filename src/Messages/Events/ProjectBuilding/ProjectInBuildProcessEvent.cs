/*
 * Published during a build. Either the progress or the message can be left null.
 */
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.ProjectBuilding
{
    public sealed class ProjectInBuildProcessEvent : Event
    {
        public int? Progress { get; }
        public string Message { get; }

        public ProjectInBuildProcessEvent(int? progress = null, string message = null)
        {
            Progress = progress;
            Message = message;
        }
    }
}

using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    /// <summary>
    /// The description of the project's main device as JSON.
    /// </summary>
    public sealed class GetProjectSettingsResult : CommandResult
    {
        public string DeviceDescription { get; }

        public GetProjectSettingsResult(string deviceDescription)
        {
            DeviceDescription = deviceDescription;
        }
    }
}

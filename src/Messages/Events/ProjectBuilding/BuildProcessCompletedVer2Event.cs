using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.ProjectBuilding
{
    /// <summary>
    /// Sent after a program for a device with containers is built; carries the program file and the
    /// additional files that go to the device with it.
    /// </summary>
    public sealed class BuildProcessCompletedVer2Event : Event
    {
        public byte[] Data { get; }

        public IReadOnlyList<AdditionalResourceFile> AdditionalFiles { get; }

        public BuildProcessCompletedVer2Event(byte[] data, IEnumerable<AdditionalResourceFile> additionalFiles)
        {
            Data = data;
            AdditionalFiles = additionalFiles.ToList();
        }
    }
}

/*
 * Reads the device packet files in a directory as a sequence of Streams.
 */
using System.Collections.Generic;
using System.IO;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    public interface IReadDevicePacketFileService
    {
        IEnumerable<Stream> ReadFromDirectory(string directory);
    }
}

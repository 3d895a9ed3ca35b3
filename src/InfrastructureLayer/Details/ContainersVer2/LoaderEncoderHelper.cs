/*
 * Lazily splits a loader file, from its start, into records of a 4-byte little-endian length plus
 * that many bytes, each passed through LoaderProtocol.Encode; a truncated length prefix throws
 * EndOfStreamException.
 */
using AQteck.TransportLevel;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2
{
    internal static class LoaderEncoderHelper
    {
        public static IEnumerable<IEnumerable<byte>> ToLoaderPackets(this Stream file)
        {
            file.Position = 0;
            var reader = new BinaryReader(file);
            while (file.Position < file.Length)
            {
                var packetSize = reader.ReadUInt32();
                var package = LoaderProtocol.Encode(reader.ReadBytes((int)packetSize));
                yield return package;
            }
        }
    }
}

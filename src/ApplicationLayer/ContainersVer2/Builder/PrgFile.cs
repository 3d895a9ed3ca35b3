/*
 * Wraps the bytes of a built user program. From materializes a byte sequence and rejects it when
 * it exceeds the device family's UserProgramMaxSize.
 */
using System.Collections.Generic;
using System.Linq;
using Owen.Compiling;
using Owen.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder
{
    public class PrgFile
    {
        public byte[] Data { get; }

        public PrgFile(byte[] data)
        {
            Data = data;
        }

        internal static PrgFile From(IEnumerable<byte> data, ContainersVer2System containersVer2System)
        {
            var bytes = data.ToArray();
            // A size equal to the limit passes: with a limit of 1024, 1024 bytes are accepted and
            // 1025 throw.
            if (containersVer2System.UserProgramMaxSize < bytes.Length)
            {
                throw new CompilerException(Properties.Resources.DefaultPrgSizeMorePermissible, ClassError.IsError);
            }

            return new PrgFile(bytes);
        }
    }

}

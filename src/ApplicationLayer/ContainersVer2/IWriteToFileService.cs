/*
 * Asynchronously writes either a byte array or a sequence of strings to a named file.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IWriteToFileService
{
    Task WriteAsync(byte[] data, string fileName);
    Task WriteAsync(IEnumerable<string> strings, string fileName);
}

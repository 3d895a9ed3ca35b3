/*
 * Returns a byte sequence derived from the given byte sequence.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public interface IDataBlockPointer
    {
        IEnumerable<byte> GetData(IEnumerable<byte> data);
    }
}

/*
 * Locates one group of reading commands' value inside the data read back from the device, as a
 * fixed offset and size.
 */
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class DataBlockPointer : IDataBlockPointer
    {
        private readonly int _dataSize;
        private readonly int _dataOffset;

        public DataBlockPointer(int dataOffset, int dataSize)
        {
            _dataOffset = dataOffset;
            _dataSize = dataSize;
        }

        /// <summary>
        /// Returns nothing rather than a short slice when the data ends early; for example, offset
        /// 4 and size 2 over 5 bytes yield an empty sequence.
        /// </summary>
        public IEnumerable<byte> GetData(IEnumerable<byte> data)
        {
            var buffer = data
                .Skip(_dataOffset)
                .Take(_dataSize)
                .ToList();
            return buffer.Count < _dataSize
                ? Enumerable.Empty<byte>()
                : buffer;
        }

        public override string ToString()
        {
            return $"DataOffset={_dataOffset}, DataSize={_dataSize}";
        }
    }
}

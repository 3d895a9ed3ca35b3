using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFbd.Messages
{
    /// <summary>
    /// A file written to the device beside the program, at its Modbus address.
    /// </summary>
    public sealed class AdditionalResourceFile
    {
        public uint ModbusAddress { get; }

        public byte[] Data { get; }

        public AdditionalResourceFile(uint modbusAddress, IEnumerable<byte> data)
        {
            ModbusAddress = modbusAddress;
            Data = data.ToArray();
        }
    }
}

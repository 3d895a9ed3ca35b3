/*
 * Parses a PRM tunnel reply. Initialize checks the fixed header, records the address and function
 * code, and keeps the bytes from the function code through the four-byte offset as the PDU.
 * MessageFrame is rebuilt on every read from the current SlaveAddress and that PDU.
 */
using System;
using System.IO;
using System.Linq;

using Modbus;
using Modbus.Message;

using AQteck.TransportLevel;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// Ответ Modbus-туннеля PRM
    /// </summary>
    public sealed class PrmTunnelResponse : IModbusMessage
    {
        private const byte _prmMeiType = 1;

        /// <inheritdoc />
        public byte FunctionCode { get; set; }

        /// <inheritdoc />
        public byte SlaveAddress { get; set; }

        /// <inheritdoc />
        public byte[] MessageFrame
        {
            get
            {
                // ProtocolDataUnit is null until Initialize runs, so read MessageFrame only after
                // a frame has been parsed.
                var buffer = ProtocolDataUnit;
                using (var stream = new MemoryStream(1 + buffer.Length))
                {
                    stream.WriteByte(SlaveAddress);
                    stream.Write(buffer, 0, buffer.Length);
                    return stream.ToArray();
                }
            }
        }

        /// <inheritdoc />
        public byte[] ProtocolDataUnit { get; private set; }

        /// <inheritdoc />
        public ushort TransactionId { get; set; }

        /// <inheritdoc />
        public void Initialize(byte[] frame)
        {
            if (frame == null)
                throw new ArgumentNullException(nameof(frame));

            // The minimum is 9 bytes: address, function code, MEI type, a 2-byte index and a
            // 4-byte offset.
            if (frame.Length < 1 + 1 + 1 + 2 + 4)
                throw new FormatException(Properties.Resources.OnlineDebug_FrameSizeTooSmall);

            SlaveAddress = frame[0];
            FunctionCode = frame[1];

            if (frame[2] != _prmMeiType)
                throw new SlaveException();

            var index = BitConverter.ToUInt16(frame.Skip(3).Take(2).ToArray(), 0);
            var package = frame.Skip(5).Take(4).ToArray();
            var offset = BitConverter.ToUInt32(package, 0);

            // Both alternatives require offset != 0, so Decode runs whenever the offset is
            // nonzero, whatever the index.
            if (index == 0 && offset != 0 || index != 0 && offset != 0)
                LoaderProtocol.Decode(package);

            // Keeps frame bytes 1 to 8; any bytes after the offset are left out.
            ProtocolDataUnit = frame.Skip(1).Take(8).ToArray();
        }
    }
}

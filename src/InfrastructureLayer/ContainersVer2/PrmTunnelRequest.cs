/*
 * Builds a Modbus request that carries a PRM packet. The protocol data unit is the function code,
 * MEI type, a length byte, the two-byte package number and the data, and the message frame puts
 * the slave address in front of it. Both arrays are built once in the constructor and not rebuilt,
 * and parsing a received frame is not supported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Modbus.Message;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// Команда Modbus-туннеля PRM
    /// </summary>
    public sealed class PrmTunnelRequest : IModbusMessage
    {
        private const byte MaxPacketDataLength = 250;

        private const byte PrmMeiType = 1;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="PrmTunnelRequest"/>.
        /// </summary>
        /// <param name="data">Тело пакета PRM</param>
        /// <param name="packageNumber">Смещение данных прошивки</param>
        /// <param name="slaveAddress">Адрес slave-устройства</param>
        public PrmTunnelRequest(IEnumerable<byte> data, ushort packageNumber, byte slaveAddress)
        {
            SlaveAddress = slaveAddress;
            var buffer = data.ToList();
            var length = buffer.Count + 2; // MEI type + package number length
            // The length is the data count plus two, so the data may be at most 248 bytes. For
            // example, 10 data bytes give length 12, a 15-byte PDU and a 16-byte frame.
            if (length > MaxPacketDataLength)
                throw new ArgumentException($@"{nameof(length)} = {length} > {MaxPacketDataLength}");

            var frame = new List<byte>(256);
            frame.Add(FunctionCode);
            frame.Add(PrmMeiType);
            frame.Add((byte)length);
            // GetBytes returns host byte order, and reversing it puts the high byte first on a
            // little-endian host; for example, 0x0102 is written as 0x01, 0x02.
            frame.AddRange(Enumerable.Reverse(BitConverter.GetBytes(packageNumber)));
            frame.AddRange(buffer);
            ProtocolDataUnit = frame.ToArray();
            // Computed from the constructor's address, so setting SlaveAddress later does not
            // change MessageFrame.
            MessageFrame = CreateMessageFrame(slaveAddress, ProtocolDataUnit);
        }

        /// <inheritdoc />
        public byte FunctionCode { get => 0x2B; set => throw new InvalidOperationException(); }

        /// <inheritdoc />
        public byte SlaveAddress { get; set; }

        /// <inheritdoc />
        public byte[] MessageFrame { get; }

        /// <inheritdoc />
        public byte[] ProtocolDataUnit { get; }

        /// <inheritdoc />
        public ushort TransactionId { get; set; }

        /// <inheritdoc />
        public void Initialize(byte[] frame)
        {
            throw new NotSupportedException();
        }

        private static byte[] CreateMessageFrame(byte slaveAddress, byte[] protocolDataUnit)
        {
            using (var stream = new MemoryStream(1 + protocolDataUnit.Length))
            {
                stream.WriteByte(slaveAddress);
                stream.Write(protocolDataUnit, 0, protocolDataUnit.Length);
                return stream.ToArray();
            }
        }
    }
}

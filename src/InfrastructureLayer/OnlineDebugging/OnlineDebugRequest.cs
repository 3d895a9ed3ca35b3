/*
 * Builds the outgoing custom Modbus message used for online debugging. The PDU holds the function
 * code, a 16-bit high-byte-first payload length and the payload; MessageFrame puts the slave
 * address in front. The payload is copied to a list at construction, and both byte arrays are
 * rebuilt on every property read. The object only sends: Initialize and both setters throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Modbus.Message;

namespace ProgramRelayFBD.InfrastructureLayer.OnlineDebugging
{
    public sealed class OnlineDebugRequest : IModbusMessage
    {
        private readonly List<byte> _data;
        private readonly byte _slaveAddress;
        private readonly byte _functionCode;

        public OnlineDebugRequest(byte functionCode, byte slaveAddress, IEnumerable<byte> data)
        {
            _functionCode = functionCode;
            _slaveAddress = slaveAddress;
            _data = data.ToList();
        }

        public void Initialize(byte[] frame)
        {
            throw new NotSupportedException(); // Not needed for master.
        }

        public byte FunctionCode
        {
            get => _functionCode;
            // Function code and address are fixed at construction; any attempt to change them
            // throws.
            set => throw new InvalidOperationException();
        }

        public byte SlaveAddress
        {
            get => _slaveAddress;
            set => throw new InvalidOperationException();
        }

        public byte[] MessageFrame
        {
            get
            {
                var pdu = ProtocolDataUnit;
                using (var frame = new MemoryStream(1 + pdu.Length))
                {
                    // The frame is address followed by PDU: with address 0x10, code 0x41 and
                    // payload {0xAA, 0xBB} it becomes 10 41 00 02 AA BB.
                    frame.WriteByte(_slaveAddress);
                    frame.Write(pdu, 0, pdu.Length);
                    return frame.ToArray();
                }
            }
        }

        /// <summary>
        /// Recomputed on each access from the stored fields, so repeated reads return equal but
        /// separate arrays.
        /// </summary>
        public byte[] ProtocolDataUnit => Format().ToArray();

        #region Unused interface properties for modbus

        public ushort TransactionId { get; set; } // Not used for Modbus serial communication.

        #endregion

        private IEnumerable<byte> Format()
        {
            yield return _functionCode;

            // Размер данных передаётся старшим байтом вперёд.
            var dataSize = Enumerable.Reverse(BitConverter.GetBytes((ushort) _data.Count));
            foreach (var b in dataSize.Concat(_data))
            {
                yield return b;
            }
        }
    }
}

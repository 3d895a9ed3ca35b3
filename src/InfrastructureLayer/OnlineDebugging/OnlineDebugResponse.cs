/*
 * Parses the device's reply to the custom debugging request. An instance starts empty; Initialize
 * takes the received frame and records the address and function code. It then checks the two-byte
 * length field against the rest of the frame and stores the PDU without the address and the
 * trailing two bytes. ModbusSerialPort then strips the code and length from that PDU.
 */
using System;
using System.IO;
using System.Linq;
using Modbus.Message;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.OnlineDebugging
{
    public sealed class OnlineDebugResponse : IModbusMessage
    {
        private int _functionCode;

        public OnlineDebugResponse()
        {
            // Until Initialize runs, FunctionCode reads 255, since -1 cast to byte wraps in the
            // default unchecked context.
            _functionCode = -1;
        }

        public void Initialize(byte[] frame)
        {
            if (frame == null) throw new ArgumentNullException(nameof(frame));

            // Four bytes is the minimum that holds address, function code and the two-byte length.
            if (frame.Length < 4) throw new FormatException(Resources.OnlineDebug_FrameSizeTooSmall);

            SlaveAddress = frame[0];
            _functionCode = frame[1];

            var data = frame.Skip(4).ToArray();
            // The length at bytes 2–3 is high byte first, and the +2 covers the trailing RTU CRC:
            // address, code, 00 03, three data bytes and two CRC bytes make 9 bytes, leaving 5
            // after the first 4.
            if (BitConverter.ToUInt16(frame.Skip(2).Take(2).Reverse().ToArray(), 0) + 2 != data.Length)
            {
                throw new FormatException(Resources.OnlineDebug_DataSizeTooSmall);
            }

            // Drops the address and the last two bytes: a 9-byte frame yields a 6-byte PDU of
            // code, length and data.
            ProtocolDataUnit = frame.Skip(1).Take(frame.Length - 3).ToArray();
        }

        public byte FunctionCode
        {
            get => (byte) _functionCode;
            set => throw new InvalidOperationException();
        }

        public byte SlaveAddress { get; set; }

        public byte[] MessageFrame
        {
            get
            {
                var pdu = ProtocolDataUnit;
                using (var frame = new MemoryStream(1 + pdu.Length))
                {
                    frame.WriteByte(SlaveAddress);
                    frame.Write(pdu, 0, pdu.Length);
                    return frame.ToArray();
                }
            }
        }

        public byte[] ProtocolDataUnit { get; private set; }

        #region Unused interface properties for modbus

        public ushort TransactionId { get; set; } // Not used for Modbus serial communication.

        #endregion
    }
}

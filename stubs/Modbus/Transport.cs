// Stand-in for the Modbus library's transports (NModbus4: Modbus.IO): RTU frames over a serial port, MBAP frames over TCP.
using System.IO.Ports;
using System.Net.Sockets;
using Modbus.Message;

namespace Modbus.IO
{
    /// <summary>
    /// Sends a request frame and returns the response frame.
    /// </summary>
    public abstract class ModbusTransport
    {
        /// <summary>
        /// Milliseconds to wait for a response; -1 waits for ever.
        /// </summary>
        public abstract int ReadTimeout { get; set; }

        public abstract int WriteTimeout { get; set; }

        /// <summary>
        /// Sends the request and returns the response frame for <see cref="IModbusMessage.Initialize"/>.
        /// </summary>
        /// <exception cref="SlaveException">The slave answered with a Modbus exception.</exception>
        /// <exception cref="TimeoutException">No complete response came in time.</exception>
        internal abstract byte[] SendAndReceive(IModbusMessage request);

        /// <summary>
        /// Throws when the response is an exception response (function code with the high bit set) or answers another function.
        /// </summary>
        protected static void CheckResponse(IModbusMessage request, byte slaveAddress, byte functionCode, byte exceptionCode)
        {
            if (functionCode == (request.FunctionCode | 0x80))
                throw new SlaveException($"Slave {slaveAddress} answered function {request.FunctionCode} with exception code {exceptionCode}.");
            if (functionCode != request.FunctionCode)
                throw new IOException($"Response to function {functionCode}, expected {request.FunctionCode}.");
        }
    }

    /// <summary>
    /// RTU: the frame with its CRC-16 on a serial line; a response ends when the line stays silent.
    /// </summary>
    internal sealed class ModbusRtuTransport : ModbusTransport
    {
        /// <summary>
        /// Silence in milliseconds that ends a response frame.
        /// </summary>
        private const int FrameGap = 50;

        private readonly SerialPort _port;

        public ModbusRtuTransport(SerialPort port)
        {
            _port = port;
        }

        public override int ReadTimeout
        {
            get => _port.ReadTimeout;
            set => _port.ReadTimeout = value;
        }

        public override int WriteTimeout
        {
            get => _port.WriteTimeout;
            set => _port.WriteTimeout = value;
        }

        internal override byte[] SendAndReceive(IModbusMessage request)
        {
            var frame = request.MessageFrame;
            var crc = Crc16(frame, frame.Length);
            _port.DiscardInBuffer();
            _port.Write(frame.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray(), 0, frame.Length + 2);

            var response = ReadFrame();
            if (Crc16(response, response.Length - 2) != (response[response.Length - 2] | response[response.Length - 1] << 8))
                throw new IOException("The response CRC does not match.");
            CheckResponse(request, response[0], response[1], response[2]);
            return response;
        }

        private byte[] ReadFrame()
        {
            var received = new List<byte>();
            var started = Environment.TickCount;
            var last = started;
            while (true)
            {
                var available = _port.BytesToRead;
                if (available > 0)
                {
                    var buffer = new byte[available];
                    received.AddRange(buffer.Take(_port.Read(buffer, 0, available)));
                    last = Environment.TickCount;
                }
                else if (received.Count >= 5 && Environment.TickCount - last >= FrameGap)
                {
                    return received.ToArray();
                }
                else if (ReadTimeout >= 0 && Environment.TickCount - started > ReadTimeout + (received.Count > 0 ? FrameGap : 0))
                {
                    throw new TimeoutException("The slave did not answer in time.");
                }
                else
                {
                    Thread.Sleep(5);
                }
            }
        }

        /// <summary>
        /// Modbus CRC-16 (polynomial 0xA001, start 0xFFFF) of the first <paramref name="count"/> bytes.
        /// </summary>
        internal static ushort Crc16(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (var i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (var bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
    }

    /// <summary>
    /// Modbus TCP: the PDU behind an MBAP header (transaction id, protocol 0, length, unit id).
    /// </summary>
    internal sealed class ModbusIpTransport : ModbusTransport
    {
        private readonly TcpClient _client;
        private ushort _transactionId;

        public ModbusIpTransport(TcpClient client)
        {
            _client = client;
        }

        public override int ReadTimeout
        {
            get => _client.ReceiveTimeout == 0 ? -1 : _client.ReceiveTimeout;
            set => _client.ReceiveTimeout = value < 0 ? 0 : value;
        }

        public override int WriteTimeout
        {
            get => _client.SendTimeout == 0 ? -1 : _client.SendTimeout;
            set => _client.SendTimeout = value < 0 ? 0 : value;
        }

        internal override byte[] SendAndReceive(IModbusMessage request)
        {
            var stream = _client.GetStream();
            var transactionId = ++_transactionId;
            request.TransactionId = transactionId;
            var frame = request.MessageFrame;
            var header = new byte[] { (byte)(transactionId >> 8), (byte)transactionId, 0, 0, (byte)(frame.Length >> 8), (byte)frame.Length };
            var packet = header.Concat(frame).ToArray();
            stream.Write(packet, 0, packet.Length);

            while (true)
            {
                var responseHeader = ReadExactly(stream, 6);
                var length = responseHeader[4] << 8 | responseHeader[5];
                if (length < 3)
                    throw new IOException("The response is too short.");
                var response = ReadExactly(stream, length);
                if ((responseHeader[0] << 8 | responseHeader[1]) != transactionId)
                    continue;
                CheckResponse(request, response[0], response[1], response[2]);
                return response;
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (var offset = 0; offset < count;)
            {
                int read;
                try
                {
                    read = stream.Read(buffer, offset, count - offset);
                }
                catch (IOException exception) when (exception.InnerException is SocketException { SocketErrorCode: SocketError.TimedOut })
                {
                    throw new TimeoutException("The slave did not answer in time.", exception);
                }
                if (read == 0)
                    throw new IOException("The connection was closed.");
                offset += read;
            }
            return buffer;
        }
    }
}

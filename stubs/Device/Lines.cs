// Device stand-in (the relay is not rebuilt): the relay's two lines, a serial line on a pseudo-terminal and Modbus TCP.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace RelayDevice
{
    /// <summary>
    /// The serial line. Three kinds of frame share it: the parameter exchange ('#' up to a carriage return), Modbus RTU
    /// (a known function and a good CRC; answered when sent to the relay's address) and the boot loader's frames, which
    /// end with 0x55. When the line falls silent, what is left is taken as a loader frame if it ends like one, else dropped.
    /// </summary>
    internal sealed class SerialLine
    {
        private const int FrameTimeout = 200;
        private const byte LoaderEnd = 0x55, LoaderEscape = 0x5A;

        private readonly Relay _relay;
        private readonly FileStream _input;
        private readonly FileStream _output;
        private readonly BlockingCollection<byte[]> _received = new();
        private readonly List<byte> _buffer = new();

        /// <param name="path">
        /// The device's end of a pseudo-terminal pair, opened as a plain file (raw mode is socat's), once to read and once to
        /// write: a file stream's buffer must not be shared by the reading thread and the writing one.
        /// </param>
        public SerialLine(Relay relay, string path)
        {
            _relay = relay;
            _input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            _output = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
        }

        public void Run(CancellationToken token)
        {
            new Thread(ReadLine) { IsBackground = true, Name = "serial line" }.Start();
            while (!token.IsCancellationRequested && !_received.IsCompleted)
            {
                if (!_received.TryTake(out var chunk, FrameTimeout))
                {
                    // What looked like the start of another frame may have been a loader frame.
                    var loaderEnd = _buffer.LastIndexOf(LoaderEnd);
                    if (loaderEnd >= 0)
                        Send(LoadFrame(Take(loaderEnd + 1)));
                    _buffer.Clear();
                    continue;
                }
                _buffer.AddRange(chunk);
                while (_buffer.Count > 0 && TakeFrame() is { } answer)
                    Send(answer);
            }
        }

        private void Send(byte[] answer)
        {
            _output.Write(answer, 0, answer.Length);
            _output.Flush();
        }

        /// <summary>Reads the line until it closes (socat ended).</summary>
        private void ReadLine()
        {
            var chunk = new byte[512];
            try
            {
                int read;
                while ((read = _input.Read(chunk, 0, chunk.Length)) > 0)
                    _received.Add(chunk.Take(read).ToArray());
            }
            catch (IOException e)
            {
                Console.Error.WriteLine("The serial line closed: " + e.Message);
            }
            _received.CompleteAdding();
        }

        /// <summary>Takes the first whole frame from the buffer and gives its answer (empty when none is due); null to wait for more bytes.</summary>
        private byte[]? TakeFrame()
        {
            if (_buffer[0] == '#')
            {
                var end = _buffer.IndexOf((byte)'\r');
                if (end < 0)
                    return null;
                var text = Encoding.ASCII.GetString(Take(end + 1));
                return ParameterFrames.Answer(_relay, text) ?? Array.Empty<byte>();
            }
            if (_buffer.Count >= 2 && RtuLength() is { } length)
            {
                if (_buffer.Count < length)
                    return null;
                if (Checksums.HasValidCrc16(_buffer.Take(length).ToList()))
                {
                    // A request to another address is for another device on the line.
                    var frame = Take(length);
                    if (frame[0] != _relay.Address)
                        return Array.Empty<byte>();
                    var pdu = ModbusSlave.Answer(_relay, frame.Skip(1).Take(length - 3).ToArray());
                    return Checksums.WithCrc16(new[] { _relay.Address }.Concat(pdu));
                }
            }
            var loaderEnd = _buffer.IndexOf(LoaderEnd);
            return loaderEnd < 0 ? null : LoadFrame(Take(loaderEnd + 1));
        }

        /// <summary>Length of the RTU request by its function, or null for a function the relay does not know.</summary>
        private int? RtuLength()
        {
            switch (_buffer[1])
            {
                case 3:
                    return 8;
                case 16:
                    return _buffer.Count < 7 ? int.MaxValue : 9 + _buffer[6];
                case 20:
                case 21:
                    return _buffer.Count < 3 ? int.MaxValue : 5 + _buffer[2];
                case 0x41:
                    return _buffer.Count < 4 ? int.MaxValue : 6 + (_buffer[2] << 8 | _buffer[3]);
                default:
                    return null;
            }
        }

        /// <summary>
        /// A frame of the program from the loader: frame number (two bytes, low first), eight bytes of code and their sum.
        /// Answers status 0, or 2 when the frame is damaged.
        /// </summary>
        private byte[] LoadFrame(byte[] escaped)
        {
            var data = new List<byte>();
            for (var i = 0; i < escaped.Length - 1; i++)
                data.Add(escaped[i] == LoaderEscape && i + 1 < escaped.Length - 1 ? escaped[++i] == 1 ? LoaderEnd : LoaderEscape : escaped[i]);
            var good = data.Count == 11 && (byte)data.Skip(2).Take(8).Sum(b => b) == data[10];
            if (good)
                lock (_relay.Lock)
                    _relay.WriteProgramFrame(data[0] | data[1] << 8, data.Skip(2).Take(8).ToArray());
            return new[] { good ? (byte)0 : (byte)2, LoaderEnd };
        }

        private byte[] Take(int count)
        {
            var frame = _buffer.Take(count).ToArray();
            _buffer.RemoveRange(0, count);
            return frame;
        }
    }

    /// <summary>Modbus TCP on a loopback port: each request behind its MBAP header, answered to any unit.</summary>
    internal sealed class TcpLine
    {
        private readonly Relay _relay;
        private readonly TcpListener _listener;

        public TcpLine(Relay relay, int port)
        {
            _relay = relay;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
        }

        /// <summary>The port listened on (the one given, or the one the system chose for 0).</summary>
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Run(CancellationToken token)
        {
            using (token.Register(_listener.Stop))
            {
                while (!token.IsCancellationRequested)
                {
                    TcpClient client;
                    try
                    {
                        client = _listener.AcceptTcpClient();
                    }
                    catch (Exception e) when (e is SocketException or ObjectDisposedException)
                    {
                        return;
                    }
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "modbus tcp client" }.Start();
                }
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                try
                {
                    while (true)
                    {
                        var header = ReadExactly(stream, 6);
                        if (header == null)
                            return;
                        var frame = ReadExactly(stream, header[4] << 8 | header[5]);
                        if (frame == null || frame.Length < 2)
                            return;
                        var pdu = ModbusSlave.Answer(_relay, frame.Skip(1).ToArray());
                        var length = pdu.Length + 1;
                        var answer = header.Take(4).Concat(new[] { (byte)(length >> 8), (byte)length, frame[0] }).Concat(pdu).ToArray();
                        stream.Write(answer, 0, answer.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static byte[]? ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (var offset = 0; offset < count;)
            {
                var read = stream.Read(buffer, offset, count - offset);
                if (read == 0)
                    return null;
                offset += read;
            }
            return buffer;
        }
    }
}

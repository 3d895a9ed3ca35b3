// Stand-in for the Modbus library's masters (NModbus4: Modbus.Device): RTU over a serial port and TCP over a client socket.
using System.IO.Ports;
using System.Net.Sockets;
using Modbus.IO;
using Modbus.Message;

namespace Modbus.Device
{
    public interface IModbusMaster : IDisposable
    {
        ModbusTransport Transport { get; }

        /// <summary>
        /// Sends the request and reads the slave's answer into a new <typeparamref name="TResponse"/>.
        /// </summary>
        TResponse ExecuteCustomMessage<TResponse>(IModbusMessage request) where TResponse : IModbusMessage, new();
    }

    /// <summary>
    /// A master over a transport. The port or socket belongs to whoever handed it in: disposing the master leaves it open.
    /// </summary>
    public abstract class ModbusMaster : IModbusMaster
    {
        private readonly object _lock = new object();

        protected ModbusMaster(ModbusTransport transport)
        {
            Transport = transport;
        }

        public ModbusTransport Transport { get; }

        public TResponse ExecuteCustomMessage<TResponse>(IModbusMessage request) where TResponse : IModbusMessage, new()
        {
            byte[] frame;
            lock (_lock)
                frame = Transport.SendAndReceive(request);
            var response = new TResponse();
            response.Initialize(frame);
            if (response.SlaveAddress != request.SlaveAddress)
                throw new IOException($"Response from slave {response.SlaveAddress}, expected {request.SlaveAddress}.");
            response.TransactionId = request.TransactionId;
            return response;
        }

        public void Dispose()
        {
        }
    }

    public sealed class ModbusSerialMaster : ModbusMaster
    {
        private ModbusSerialMaster(ModbusTransport transport)
            : base(transport)
        {
        }

        /// <summary>
        /// An RTU master on the port; the port is opened and closed by its owner.
        /// </summary>
        public static ModbusSerialMaster CreateRtu(SerialPort serialPort)
        {
            return new ModbusSerialMaster(new ModbusRtuTransport(serialPort ?? throw new ArgumentNullException(nameof(serialPort))));
        }
    }

    public sealed class ModbusIpMaster : ModbusMaster
    {
        private ModbusIpMaster(ModbusTransport transport)
            : base(transport)
        {
        }

        /// <summary>
        /// A Modbus TCP master on the connected client.
        /// </summary>
        public static ModbusIpMaster CreateIp(TcpClient tcpClient)
        {
            return new ModbusIpMaster(new ModbusIpTransport(tcpClient ?? throw new ArgumentNullException(nameof(tcpClient))));
        }
    }
}

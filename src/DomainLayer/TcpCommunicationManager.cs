/*
 * Manages one TCP connection to a Modbus device and wraps it in a ModbusIpMaster once connected.
 * Connecting waits at most about one second, in a blocking and an async form; changing the address
 * replaces the TcpClient, since a closed TcpClient cannot connect again. CurrentCommunication
 * returns the master and throws until a connection has succeeded.
 */
using System;
using System.Net;
using System.Net.Sockets;
using ProgramRelayFBD.DomainLayer.Interfaces;
using Modbus.Device;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.DomainLayer
{
    public sealed class TcpCommunicationManager : ICommunicationManager, IDisposable
    {
        private TcpClient _client;
        private ModbusIpMaster _master;
        private int _currentPort;
        private IPAddress _currentIp;

        public TcpCommunicationManager(IPAddress currentIp, int currentPort)
        {
            _currentIp = currentIp;
            _currentPort = currentPort;
            _client = new TcpClient();
        }

        public IPAddress CurrentIp
        {
            get { return _currentIp; }
            set {
                if (ReferenceEquals(_currentIp, value))
                {
                    return;
                }

                _currentIp = value;
                UpdateClient(_currentIp, _currentPort);
            }
        }

        public bool TryConnect()
        {
            bool connected;
            try
            {
                // Wait(1000) returns false after one second without stopping the connect attempt;
                // a refused connection surfaces as AggregateException and is treated as not
                // connected.
                connected = _client.ConnectAsync(CurrentIp, _currentPort).Wait(1000);
            }
            catch (AggregateException)
            {
                connected = false;
            }

            if (connected)
            {
                _master = ModbusIpMaster.CreateIp(_client);
                return true;
            }

            return false;
        }

        public async Task<bool> TryConnectAsync(CancellationToken token = default)
        {
            // An already connected client is kept, and only a new master is created over it.
            if (!_client.Connected)
            {
                UpdateClient(_currentIp, _currentPort);
                var connectTask = Task.Run(() => _client.Connect(CurrentIp, _currentPort), token);
                // Always waits the full second even when the connect finishes sooner, then reports
                // failure if the connect task is still running or threw; a cancelled token makes
                // Task.Delay throw.
                await Task.Delay(1000, token);
                if (!connectTask.IsCompleted || connectTask.IsFaulted)
                {
                    return false;
                }
            }

            _master = ModbusIpMaster.CreateIp(_client);
            return true;
        }

        public void SetNewCommunication(IPAddress address, int port)
        {
            UpdateClient(address, port);
            if (!TryConnect())
            {
                throw new InvalidOperationException($"{address} connection timeout");
            }
        }

        public async Task SetNewCommunicationAsync(IPAddress address, int port, CancellationToken token = default)
        {
            UpdateClient(address, port);
            if (!await TryConnectAsync())
            {
                throw new InvalidOperationException($"{address} connection timeout");
            }
        }

        public bool IsConnected => _client != null && _client.Connected && _master != null;

        public ModbusMaster CurrentCommunication
        {
            get { return _master ?? throw new InvalidOperationException($"{typeof(ModbusIpMaster)} _master not initialized"); }
        }

        public void Dispose()
        {
            _master?.Dispose();
            _client.Close();
        }

        private void UpdateClient(IPAddress address, int port)
        {
            // When the address differs, the setter stores it and calls back into this method,
            // whose own CurrentIp assignment then returns at once; the port, Close and new-client
            // steps therefore run twice, and this outer call's port is the one kept.
            CurrentIp = address;
            _currentPort = port;
            _client.Close();
            _client = new TcpClient();
        }

        public void Disconnect()
        {
            _master?.Dispose();
            _client.Close();
            _client = new TcpClient();
        }
    }
}

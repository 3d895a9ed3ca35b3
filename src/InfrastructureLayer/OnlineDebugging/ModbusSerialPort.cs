/*
 * Carries online-debugging payloads over a serial port as a custom Modbus RTU message with
 * function code 0x41. The constructor wraps the given port in an RTU master. OpenConnection must
 * run before SendData, which wraps each payload in an OnlineDebugRequest and runs the exchange on
 * a pool thread. SendData returns only the reply's data bytes. Errors from the master surface as
 * IOException, unless cancellation was requested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Modbus.Device;
using AQteck.OnlineDebugOpenHost;

namespace ProgramRelayFBD.InfrastructureLayer.OnlineDebugging
{
    public sealed class ModbusSerialPort : IDebuggingTransport, IDisposable
    {
        public const int FunctionCode = 0x41;
        private readonly SerialPort _serialPort;
        private readonly int _slaveAddress;
        private readonly ModbusSerialMaster _modbusSerialMaster;
        private bool _disposed;

        public ModbusSerialPort(SerialPort serialPort, int slaveAddress)
        {
            _serialPort = serialPort;
            _slaveAddress = slaveAddress;
            _modbusSerialMaster = ModbusSerialMaster.CreateRtu(_serialPort);
        }

        public void OpenConnection()
        {
            if (!_serialPort.IsOpen)
            {
                _serialPort.Open();
            }
        }

        public void CloseConnection()
        {
            // IOException on close is swallowed, so closing a port that has already failed does
            // not throw.
            try
            {
                _serialPort.Close();
            }
            catch (IOException)
            {
            }
        }

        public Task<byte[]> SendData(IEnumerable<byte> data, CancellationToken token)
        {
            var request = new OnlineDebugRequest(FunctionCode, (byte) _slaveAddress, data);
            // The token only stops the task from starting if it is already cancelled; a running
            // exchange is not interrupted, and cancellation is checked after it returns.
            return Task.Run(() =>
            {
                OnlineDebugResponse response;
                try
                {
                    response = _modbusSerialMaster.ExecuteCustomMessage<OnlineDebugResponse>(request);
                }
                catch (InvalidOperationException e)
                {
                    // When cancellation was requested, report OperationCanceledException rather
                    // than the transport error.
                    token.ThrowIfCancellationRequested();
                    throw new IOException(e.Message, e);
                }

                token.ThrowIfCancellationRequested();
                // The response PDU starts with the function code and a two-byte length, so
                // skipping three bytes leaves the data: a 7-byte PDU gives 4 data bytes.
                return response.ProtocolDataUnit.Skip(3).Take(response.ProtocolDataUnit.Length - 3).ToArray();
            }, token);
        }

        public void Dispose()
        {
            // Repeated Dispose calls return early, so the master is disposed once.
            if (_disposed)
            {
                return;
            }

            _modbusSerialMaster?.Dispose();
            _disposed = true;
        }
    }
}

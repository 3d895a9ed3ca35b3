/*
 * The device contract: identity parameters, serial number, connection services, port open and
 * close, connection tests, Modbus file writing, password checking, parameter reads and writes, raw
 * transmission, and enabling logic. The Try and bool members report success through their return
 * value instead of throwing.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD
{
    public interface IDevice
    {
        Parameter Dev { get; }
        Parameter Ver { get; }
        string SerialNumber { get; }

        BaseConnectionService ConnectionService { get; }
        TcpCommunicationManager TcpManager { get; }

        void OpenPort();
        bool TryOpenPort();
        bool TryClosePort();
        bool TestConnection(out string str);
        Task<bool> OpenAndTestConnectionAsync(CancellationToken token);
        /// <summary>
        /// Writes a stream to a Modbus file address. Progress is reported through the int callback,
        /// and timeout defaults to 0.
        /// </summary>
        Task WriteFileByModbus(Stream fileStream, ushort fileAddress, Action<int> getProgress, string password, CancellationToken cancellationToken, int timeout = 0);
        Task<bool> IsPasswordMatch(string password, CancellationToken token);

        void SendLoadCmd(bool isChecking);

        bool OpenAndRead(Parameter parameter);
        bool OpenAndRead(IEnumerable<Parameter> parameters);
        bool ReadParameter(Parameter parameter);
        bool WriteParameter(Parameter parameter);
        /// <summary>
        /// Sends raw bytes and returns the reply through dataReceive. The caller supplies the end
        /// byte that marks the reply's end.
        /// </summary>
        bool Transmit(IEnumerable<byte> dataSend, out byte[] dataReceive, byte endByte);
        void EnableLogic(Owen.ProgrammableRelay.DeviceDescription connectedDescription);
        void CloseConnection();
    }
}

/*
 * Holds the current Modbus master, with a connection flag, synchronous and cancellable
 * asynchronous connect attempts, and disconnect.
 */
using Modbus.Device;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

internal interface ICommunicationManager
{
    ModbusMaster CurrentCommunication { get; }
    bool IsConnected { get; }
    bool TryConnect();
    void Disconnect();
    Task<bool> TryConnectAsync(CancellationToken token = default);
}

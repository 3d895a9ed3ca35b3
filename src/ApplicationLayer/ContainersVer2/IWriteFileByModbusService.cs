/*
 * Device operations over Modbus: writing a stream to a file address, disabling logic, rebooting,
 * checking a password and closing the connection. Every asynchronous member takes a
 * CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IWriteFileByModbusService
{
    /// <summary>
    /// getProgress receives int progress values; when omitted, timeout is 0 and writingProgram is
    /// true.
    /// </summary>
    Task WriteFile(Stream fileStream, ushort fileAddress, Action<int> getProgress, string password, IDevice device,
        CancellationToken cancellationToken, int timeout = 0, bool writingProgram = true);

    Task DisableLogic(string password, IDevice device, CancellationToken cancellationToken, bool writingProgram = true);

    Task RebootDevice(string password, IDevice device, CancellationToken cancellationToken,
        bool writingProgram = true);

    Task<bool> CheckDevicePassword(string password, IDevice device, CancellationToken token);
    void CloseDeviceConnection(IDevice device);
}

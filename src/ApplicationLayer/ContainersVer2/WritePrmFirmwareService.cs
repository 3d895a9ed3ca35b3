/*
 * Writes firmware from a stream into the device over Modbus. It first gets the device password and
 * disables the logic, then writes the file while the view shows the percentage. It then switches
 * the view to a marquee bar, reboots the device, closes the connection and waits before returning.
 * Every step receives the view's cancellation token, and WriteProgramAsync always throws
 * NotSupportedException.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary> Сервис для записи прошивки в прибор </summary>
public class WritePrmFirmwareService : IWriteCurrentProgramService
{
    private readonly IDevice _device;
    private readonly CheckDevicePasswordService _checkDevicePasswordService;
    private readonly IWriteFileByModbusService _writeFileByModbus;

    public WritePrmFirmwareService(IDevice device, CheckDevicePasswordService checkDevicePasswordService,
        IWriteFileByModbusService writeFileByModbus)
    {
        _device = device;
        _checkDevicePasswordService = checkDevicePasswordService;
        _writeFileByModbus = writeFileByModbus;
    }

    public Task WriteProgramAsync(BaseCompiler compiler, IProgrammingView view)
    {
        throw new NotSupportedException();
    }

    public async Task WriteFirmwareAsync(IProgrammingView view, Stream firmwareStream, IMessageStreamOut messageStreamOut)
    {
        // Captured before the first await, so the progress callback can Post updates to the
        // caller's context instead of calling the view from the thread that reports progress.
        var syncContext = SynchronizationContext.Current;
        var token = view.CancellationToken;
        string password = await GetDevicePassword(view, token);
        await _writeFileByModbus.DisableLogic(password, _device, token).WithAggregatedExceptions();
        // Cancellation is checked once more after logic is disabled and before the write starts.
        token.ThrowIfCancellationRequested();
        await _writeFileByModbus.WriteFile(
                firmwareStream,
                144,
                percent =>
                {
                    syncContext.Post(_ =>
                    {
                        view.SetProgressValue(percent + 1);
                    }, null);
                },
                password, _device, token)
            .WithAggregatedExceptions();

        // After the write there is no percentage to report, so the view switches to indeterminate
        // progress for the reboot and the wait.
        view.StartMarqueeProgress();

        await _writeFileByModbus.RebootDevice(password, _device, token).WithAggregatedExceptions();
        _writeFileByModbus.CloseDeviceConnection(_device);
        // Waits 35 seconds after the connection is closed; cancelling through the token ends the
        // wait with an exception.
        await Task.Delay(35000, token);
    }

    private Task<string> GetDevicePassword(IProgrammingView view, CancellationToken token)
    {
        return _checkDevicePasswordService.GetPasswordFromRepositoryIfExistOrFromUser(_device, view.Window, token);
    }
}

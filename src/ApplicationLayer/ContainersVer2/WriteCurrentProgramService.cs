/*
 * Runs the end-to-end sequences that write a user program or firmware to a relay over Modbus. Both
 * sequences get the device password first and stop the device logic. They then write files with
 * progress posted to the caller's synchronization context, reboot the device, close the connection
 * and wait a fixed delay. For a program write, a compile pass with event handlers that turn domain
 * events into CompilerException runs before the device is touched. Extra file records from the
 * repository are also written before the main program file. Cancellation comes from the view's
 * token, which every device call and the final delay receive.
 */
using AddOn.Messages;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.Properties;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public sealed class WriteCurrentProgramService : IWriteCurrentProgramService
    {
        private readonly IDevice _device;
        private readonly ContainersVer2System _containersVer2System;
        private readonly IWriteFileByModbusService _writeFileByModbus;
        private readonly ICheckDevicePasswordService _checkDevicePasswordService;
        private readonly IAdditionalFileRecordRepository _additionalFileRecordRepo;
        private readonly IRunProgramBuilderFile _runProgramBuilderFile;
        
        public WriteCurrentProgramService(IDevice device, ContainersVer2System containersVer2System, 
            ICheckDevicePasswordService checkDevicePasswordService, IWriteFileByModbusService writeFileByModbus,
            IAdditionalFileRecordRepository additionalFileRecordRepo, IRunProgramBuilderFile runProgramBuilderFile)
        {
            _device = device;
            _containersVer2System = containersVer2System ?? throw new ArgumentNullException(nameof(containersVer2System));
            _checkDevicePasswordService = checkDevicePasswordService;
            _writeFileByModbus = writeFileByModbus;
            _additionalFileRecordRepo = additionalFileRecordRepo;
            _runProgramBuilderFile = runProgramBuilderFile;
        }
        
        public async Task WriteProgramAsync(BaseCompiler compiler, IProgrammingView view)
        {
            // Captured before any await so that later progress callbacks can post view updates
            // back to the caller's context.
            var syncContext = SynchronizationContext.Current;
            var token = view.CancellationToken;

            var password = await GetDevicePassword(token, view);

            view.SetProgressValue(0, Resources.FilesBuilding);
            
            // Each handler throws a CompilerException built from its event. The using blocks
            // dispose the registrations when compilation ends, so they only cover this compile
            // run.
            using (var outOfMemoryEventHandlerRegistration = DomainEvents.RegisterHandler<OutOfMemoryEvent>(ev =>
                   {
                       throw new CompilerException(ev.Message);
                   }))
            using (var elementNotCompatibleWithDeviceEventHandlerRegistration = DomainEvents.RegisterHandler<ElementNotCompatibleWithDeviceEvent>(ev =>
                   {
                       throw new CompilerException(ev.Message, new[] {ev.Element});
                   }))
            using (var allowedRequestCountWasExceeded = DomainEvents.RegisterHandler<AllowedRequestCountWasExceededEvent>(_ =>
                   {
                       throw new CompilerException(Resources.Master_AllowedRequestCountWasExceeded);
                   }))
            {
                // The compiler writes into a memory stream that is disposed as soon as RunAsync
                // completes. The file sent to the device comes from _runProgramBuilderFile.Run.
                using (var stream = new MemoryStream())
                {
                    await compiler.RunAsync(stream, true, null, token).WithAggregatedExceptions();
                }
            }

            // Checked here so that a cancellation during compilation stops the sequence before any
            // command reaches the device.
            token.ThrowIfCancellationRequested();
 
            // Device order: stop logic, write additional records, build the program file, write
            // it, then reboot; the reboot comes only after every file write.
            await _writeFileByModbus.DisableLogic(password, _device, token).WithAggregatedExceptions();
            await WriteAdditionalFileRecords(_additionalFileRecordRepo, password, token).WithAggregatedExceptions();
            var prgFile = await _runProgramBuilderFile.Run(_containersVer2System).WithAggregatedExceptions();
            view.SetProgressValue(1, Resources.String464);
            // The program file is written with a 15000 timeout. writingProgram is false, so
            // failures go through the firmware-style error translation in
            // WriteFileByModbusService.
            using (var fileStream = new MemoryStream(prgFile.Data))
                await _writeFileByModbus.WriteFile(fileStream, 0xFFF0, s =>
                {
                    // Device progress s is shifted by one because value 1 was already shown before
                    // the write; a callback with s = 0 shows 1, and s = 4 shows 5.
                    syncContext.Post(a =>
                    {
                        view.SetProgressValue(s + 1, Resources.String464);
                    }, null);
                }, password, _device, token, 15000, false).WithAggregatedExceptions();

            await _writeFileByModbus.RebootDevice(password, _device, token).WithAggregatedExceptions();
            _writeFileByModbus.CloseDeviceConnection(_device);
            view.SetProgressValue(-1, Resources.String657);
            // The token stays live during the 10-second wait, so cancelling here ends the task
            // with a cancellation exception after the device was already rebooted.
            await Task.Delay(10000, token);
        }

        public async Task WriteFirmwareAsync(IProgrammingView view, Stream firmwareStream, IMessageStreamOut messageStreamOut)
        {
            var syncContext = SynchronizationContext.Current;
            var token = view.CancellationToken;

            var password = await GetDevicePassword(token, view);

            // Firmware writes pass writingProgram = false to every call, so each failure is turned
            // into ModbusException or DeviceOfflineException; cancellation is rethrown as is.
            await _writeFileByModbus.DisableLogic(password, _device, token, false).WithAggregatedExceptions();
            token.ThrowIfCancellationRequested();
            await _writeFileByModbus.WriteFile(firmwareStream, 0x90, s => {
                syncContext.Post(a =>{ view.SetProgressValue(s + 1); }, null);
            }, password, _device, token, 10000, false).WithAggregatedExceptions();

            view.StartMarqueeProgress();
            await _writeFileByModbus.RebootDevice(password, _device, token, false).WithAggregatedExceptions();
            _writeFileByModbus.CloseDeviceConnection(_device);
            // A fixed 60-second wait follows the reboot; it is cancellable through the same token.
            await Task.Delay(60000, token);
        }

        private async Task WriteAdditionalFileRecords(IAdditionalFileRecordRepository additionalFileRecordRepo, string password, CancellationToken token)
        {
            // These writes call the device directly with no progress callback or timeout, so their
            // exceptions skip WriteFileByModbusService's translation; ToArray copies each record's
            // data into its own stream.
            foreach (var record in additionalFileRecordRepo.GetAllRecords())
            {
                using var memory = new MemoryStream(record.Data.ToArray());
                await _device.WriteFileByModbus(memory, (ushort)record.ModbusAddress, null, password, token).WithAggregatedExceptions();
            }
        }
        
        private Task<string> GetDevicePassword(CancellationToken token, IProgrammingView view)
        {
            return _checkDevicePasswordService.GetPasswordFromRepositoryIfExistOrFromUser(_device, view.Window, token);
        }     
    }
}

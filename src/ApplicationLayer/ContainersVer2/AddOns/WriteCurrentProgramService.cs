/*
 * Compiles the current program and announces the result for writing to a device. WriteProgramAsync
 * first runs the compiler into a temporary stream. During that run, three domain-event handlers
 * turn memory, compatibility and request-count events into CompilerException. It then stores the
 * device's system files as additional file records and builds the program file for the device
 * family. Finally it publishes BuildProcessCompletedVer2Event with the program bytes and every
 * additional record. Firmware writing is not supported.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AddOn.Messages;
using AQteck.MessageBox;
using CommandProcessor;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;
using Owen.General;
using Owen.ProgrammableRelay.ContainersVer2;
using Owen.ProgrammableRelay.ContainersVer2.Events;
using ProgramRelayFbd.Messages.Events.ProjectBuilding;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;
using System.Threading;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.AddOns
{
    public sealed class WriteCurrentProgramService : IWriteCurrentProgramService
    {
        private readonly DeviceDescription deviceDescription;
        private readonly IEventAggregator eventAggregator;
        private readonly IAdditionalFileRecordRepository additionalFileRecordRepo;
        private readonly IDeviceSystemFileRepository deviceSystemFileRepo;
        private readonly IRunProgramBuilderFile _runProgramBuilderFile;

        public WriteCurrentProgramService(DeviceDescription deviceDescription,
            IEventAggregator eventAggregator,
            IAdditionalFileRecordRepository additionalFileRecordRepo,
            IDeviceSystemFileRepository deviceSystemFileRepo,
            IRunProgramBuilderFile runProgramBuilderFile)
        {
            this.deviceDescription = deviceDescription;
            this.eventAggregator = eventAggregator;
            this.additionalFileRecordRepo = additionalFileRecordRepo ?? throw new ArgumentNullException(nameof(additionalFileRecordRepo));
            this.deviceSystemFileRepo = deviceSystemFileRepo;
            _runProgramBuilderFile = runProgramBuilderFile ?? throw new ArgumentNullException(nameof(runProgramBuilderFile));
        }

        public async Task WriteProgramAsync(BaseCompiler compiler, IProgrammingView view)
        {
            // Each handler is disposed when its using block ends, so these events abort with
            // CompilerException only while the compiler runs below, not during the later file and
            // publish steps.
            using (DomainEvents.RegisterHandler<OutOfMemoryEvent>(ev =>
            {
                throw new CompilerException(ev.Message);
            }))
            using (DomainEvents.RegisterHandler<ElementNotCompatibleWithDeviceEvent>(ev =>
            {
                throw new CompilerException(ev.Message, new[] { ev.Element });
            }))
            using (DomainEvents.RegisterHandler<AllowedRequestCountWasExceededEvent>(_ =>
            {
                throw new CompilerException(Resources.Master_AllowedRequestCountWasExceeded.FromHtml());
            }))
            using (var memoryStream = new MemoryStream())
            {
                await compiler.RunAsync(memoryStream, true, null, view.CancellationToken).WithAggregatedExceptions();
            }
            // Stops before any records are added if cancellation was requested during or just
            // after compilation.
            view.CancellationToken.ThrowIfCancellationRequested();

            // Each system file for the device's Dev value becomes one record keeping its Modbus
            // address, name and data, passed to AddRecord.
            await foreach (var item in deviceSystemFileRepo.LoadByDevValue(deviceDescription.Dev, view.CancellationToken))
            {
                this.additionalFileRecordRepo.AddRecord(new DomainLayer.ContainersVer2.Model.AdditionalFileRecord(item.AddressByModbus, item.Name, item.Data));
            }

            // The as cast yields null when the device family is not a ContainersVer2System, and
            // that null is what Run receives.
            var value = await _runProgramBuilderFile.Run(deviceDescription.DeviceFamily as ContainersVer2System);

            // Publishes every record the repository holds at this point, converted by ConvertTo,
            // alongside the built program data.
            eventAggregator.Publish(new BuildProcessCompletedVer2Event(value.Data,
                        additionalFileRecordRepo.GetAllRecords().Select(ConvertTo)));
        }

        public Task WriteFirmwareAsync(IProgrammingView view, Stream firmwareStream, IMessageStreamOut messageStreamOut)
        {
            // Thrown directly rather than returned as a faulted task, since the method is not
            // async.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only the Modbus address and data are carried into the message; the record's name is
        /// dropped.
        /// </summary>
        private static ProgramRelayFbd.Messages.AdditionalResourceFile ConvertTo(DomainLayer.ContainersVer2.Model.AdditionalFileRecord additionalFileRecord) =>
            new ProgramRelayFbd.Messages.AdditionalResourceFile(additionalFileRecord.ModbusAddress, additionalFileRecord.Data);
    }

}

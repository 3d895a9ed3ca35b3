/*
 * Writes every system file stored for the device's Dev value to the device over Modbus, after
 * getting the device password from the repository or from the user. The progress maximum is set to
 * the stored count before the files stream in, and each written file moves the bar on by one and
 * shows its name. Cancellation of the view's token passes through unchanged. Any other failure is
 * wrapped with the file's name and ends the loop, so later files are not written.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Owen.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSystemFiles
{
    /// <summary>
    /// Writes the service files that the device's packet holds for it, each to its own Modbus file
    /// address, after new firmware has been written.
    /// </summary>
    public sealed class WriteDeviceSystemFilesService : IWriteDeviceSystemFilesService
    {
        private readonly IDevice _device;
        private readonly IDeviceSystemFileRepository _deviceSystemFileRepository;
        private readonly ICheckDevicePasswordService _checkDevicePasswordService;

        public WriteDeviceSystemFilesService(IDevice device, IDeviceSystemFileRepository deviceSystemFileRepository,
            ICheckDevicePasswordService checkDevicePasswordService)
        {
            _device = device ?? throw new ArgumentNullException(nameof(device));
            _deviceSystemFileRepository = deviceSystemFileRepository ?? throw new ArgumentNullException(nameof(deviceSystemFileRepository));
            _checkDevicePasswordService = checkDevicePasswordService ?? throw new ArgumentNullException(nameof(checkDevicePasswordService));
        }

        /// <summary>
        /// The files are found by the name the device gives itself. A file that fails names itself
        /// in the error and stops the writing.
        /// </summary>
        public async Task Write(IFirmwareView firmwareView)
        {
            if (firmwareView == null) { throw new ArgumentNullException(nameof(firmwareView)); }

            var token = firmwareView.CancellationToken;
            var devValue = _device.Dev.Value;
            // The password is obtained before any file is touched; getting it may prompt the user
            // in the view's window.
            var password = await _checkDevicePasswordService
                .GetPasswordFromRepositoryIfExistOrFromUser(_device, firmwareView.Window, token).WithAggregatedExceptions();

            firmwareView.Content = Resources.DeviceSystemFilesWriting;
            // The count is taken separately from the enumeration: for example, 3 files give a
            // maximum of 3 and the values 1, 2 and 3 as each file completes.
            firmwareView.SetMaximumProgress(await _deviceSystemFileRepository.CountByDevValue(devValue).WithAggregatedExceptions());

            var written = 0;
            await foreach (var systemFile in _deviceSystemFileRepository.LoadByDevValue(devValue, token))
            {
                // Only the stream and the write are guarded. OperationCanceledException is
                // excluded by the filter and keeps its type; every other exception becomes an
                // InvalidOperationException that names the file.
                try
                {
                    // Data is copied into an array to back a separate stream for each file, and
                    // that stream is disposed after the write.
                    using var stream = new MemoryStream(systemFile.Data.ToArray());
                    await _device.WriteFileByModbus(stream, systemFile.AddressByModbus, null, password, token).WithAggregatedExceptions();
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    throw new InvalidOperationException(string.Format(Resources.DeviceSystemFileNotWritten, systemFile.Name), ex);
                }

                // Pre-increment, so the first file reports 1.
                firmwareView.SetProgressValue(++written, systemFile.Name);
            }
        }
    }
}

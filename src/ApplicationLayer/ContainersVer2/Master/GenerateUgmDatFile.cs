/*
 * Writes the UGM routing file for the remote slave devices, using the main device family's
 * interface descriptions and the packed routes from MasterUgmPacker. The records are joined and
 * terminated with NUL characters and encoded in code page 1251, then written under the UGM
 * container's name with the ".dat_simple" extension.
 */
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master
{
    /// <summary>
    /// Сборка файла UGM.dat
    /// </summary>
    internal sealed class GenerateUgmDatFile
    {
        internal const char DeviceSeparator = '\0';
        private readonly MasterUgmPacker _packer;
        private readonly IRemoteSlaveDeviceModelRepository _deviceModelRepository;
        private readonly IWriteToFileService _writeDataToFile;
        private readonly IContainerRepository _containerRepository;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

        internal GenerateUgmDatFile(IRemoteSlaveDeviceModelRepository deviceModelRepository, IWriteToFileService writeDataToFile, IContainerRepository containerRepository, IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            _packer = new MasterUgmPacker();
            _deviceModelRepository = deviceModelRepository;
            _writeDataToFile = writeDataToFile;
            _containerRepository = containerRepository;
            _deviceDescriptionRepository = deviceDescriptionRepository ?? throw new ArgumentNullException(nameof(deviceDescriptionRepository));
        }

        /// <summary>
        /// The method is not async, so its validation exceptions reach the caller directly instead
        /// of through the returned task. If any interface has an input or output number of -1, the
        /// method returns a completed task and writes nothing.
        /// </summary>
        public Task Generate()
        {
            var description = _deviceDescriptionRepository.LoadMainDeviceFamily() ?? throw new InvalidOperationException();
            var interfaceDescriptions = description.DeviceInterfaces;
            if (interfaceDescriptions.Any(interfaceDescription =>interfaceDescription.InputNumber == -1 || interfaceDescription.OutputNumber == -1))
            {
                return Task.FromResult(true);
            }
            // Input numbers must lie in 8–15, the same range MasterModbusPacker accepts when it
            // writes the input mask as one hex digit.
            if (interfaceDescriptions.Any(interfaceDescription => interfaceDescription.InputNumber < 8 || interfaceDescription.InputNumber > 15))
            {
                throw new ArgumentOutOfRangeException(nameof(InterfaceDescription.InputNumber), Properties.Resources.MasterInputNumberNotDefined);
            }
            var slaveDevices = _deviceModelRepository.GetAll().ToList();
            if (slaveDevices.Count == 0)
            {
                // With no slave devices, nothing is written.
                return Task.FromResult(false);
            }
            // The UGM container must exist exactly once: a missing container throws here, and
            // SingleOrDefault throws on duplicates.
            var masterUgmContainerSpecification = _containerRepository.LoadContainersBySpecification(DomainLayer.ContainersVer2.Specifications.UgmContainerSpecification.Instance).SingleOrDefault() ?? throw new InvalidOperationException();
            return _writeDataToFile.WriteAsync(Encoding.GetEncoding(1251).GetBytes(string.Join(new string(DeviceSeparator, 1), _packer.PackRoutes(slaveDevices, interfaceDescriptions)) + DeviceSeparator),
                Path.Combine(MelviDexFolderPath.MelviDexBinDevicePath, masterUgmContainerSpecification.Name + ".dat_simple"));
        }
    }
}

/*
 * Lists the container descriptor files that apply to a device instance. A main device uses the
 * supplied description, an extension module uses its own, and any other instance type throws
 * NotSupportedException. The file paths come from the device family's container descriptions that
 * are not hidden and name a detail descriptor file, combined with the family's base directory
 * under the device bin folder.
 */
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    class GetContainerDescriptorFileNamesService
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        public GetContainerDescriptorFileNamesService(IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _projectSettingsModelRepository = projectSettingsModelRepository;
        }

        public IEnumerable<string> GetByDeviceInstanceUniqueId(System.Guid deviceInstanceUId, DeviceDescription mainDeviceDescription)
        {
            var deviceInstance = _projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId);

            DeviceDescription deviceDescription = deviceInstance switch
            {
                DeviceModel _ => mainDeviceDescription,
                DeviceExtensionModel deviceExtensionModel => deviceExtensionModel.DeviceDescription,
                _ => throw new System.NotSupportedException(),
            };

            // The explicit cast throws InvalidCastException if the family is not a
            // ContainersVer2System.
            return GetVisibleContainerTemplateFileNames((ContainersVer2System)deviceDescription.DeviceFamily);
        }

        /// <summary>
        /// Iterator: paths are built only when the caller enumerates them.
        /// </summary>
        private static IEnumerable<string> GetVisibleContainerTemplateFileNames(ContainersVer2System deviceFamily)
        {
            string? baseDirectory = Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, deviceFamily.BaseDirectory);

            foreach (var item in deviceFamily.ContainerDescriptions.Where(item => !item.Hidden).Where(item => !string.IsNullOrEmpty(item.DetailDescriptorFileName)))
            {
                yield return Path.Combine(baseDirectory, item.DetailDescriptorFileName);
            }
        }
    }
}

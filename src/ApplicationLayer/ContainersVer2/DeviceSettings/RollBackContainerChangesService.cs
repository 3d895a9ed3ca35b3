/*
 * Rolls the stored description of one container back to its template file, located from the device
 * family's container description.
 */
using System;
using System.IO;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using Owen.ProgrammableRelay.ContainersVer2;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings
{
    public sealed class RollBackContainerChangesService
    {
        private readonly IDescriptionItemRepository _descriptionItemRepository;

        public RollBackContainerChangesService(IDescriptionItemRepository descriptionItemRepository)
        {
            _descriptionItemRepository = descriptionItemRepository;
        }

        public void RollBackByContainerName(string containerName, ContainersVer2System deviceFamily)
        {
            // An empty or null name throws before the device family is checked.
            if (string.IsNullOrEmpty(containerName))
            {
                throw new InvalidOperationException();
            }

            if (deviceFamily is null)
            {
                throw new ArgumentNullException(nameof(deviceFamily));
            }

            var description = deviceFamily.GetContainerDescriptionByName(containerName);
            // The path is the device bin folder, then the family's base directory, then the detail
            // descriptor file name. A null base directory becomes empty and Path.Combine skips it,
            // putting the file directly under the bin folder.
            _descriptionItemRepository.RollBackToTemplate(Path.Combine(
                OwenLogicFolderPath.OwenLogicBinDevicePath,
                deviceFamily.BaseDirectory ?? string.Empty,
                description.DetailDescriptorFileName ?? throw new InvalidOperationException()));
        }
    }

}

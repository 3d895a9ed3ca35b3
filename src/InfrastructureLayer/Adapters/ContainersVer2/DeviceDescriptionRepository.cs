/*
 * Serves the main device description and those of device extensions from project settings, always
 * as deep clones so callers cannot change the held instances. The constructor rejects setups in
 * which two distinct devices declare a container with the same name; ContainerRepository finds
 * container descriptions by name across all families.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Owen;
    using Owen.ProgrammableRelay;
    using ProgramRelayFBD.DomainLayer;
    using ProgramRelayFBD.DomainLayer.ContainersVer2;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
    using Owen.ProgrammableRelay.ContainersVer2;

    internal class DeviceDescriptionRepository : IDeviceDescriptionRepository
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
        private readonly DeviceDescription _mainDeviceDescription;

        public DeviceDescriptionRepository(DeviceDescription mainDeviceDescription,
            IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _projectSettingsModelRepository = projectSettingsModelRepository;
            // A null main description throws here, before the uniqueness check runs.
            _mainDeviceDescription = mainDeviceDescription ?? throw new ArgumentNullException(nameof(mainDeviceDescription));
            EnforceUniqueContainerNameInvariants(mainDeviceDescription, projectSettingsModelRepository);
        }

        public DeviceDescription LoadMainDeviceDescription()
        {
            return _mainDeviceDescription.DeepClone();
        }

        public IEnumerable<DeviceDescription> LoadAllDevicesDescription()
        {
            return LoadDevicesDescriptions().Select(item => item.DeepClone());
        }

        public ContainersVer2System LoadMainDeviceFamily()
        {
            // The cast throws InvalidCastException if the main device family is not a
            // ContainersVer2System.
            return (ContainersVer2System)LoadMainDeviceDescription().DeviceFamily;
        }

        public IEnumerable<ContainersVer2System> LoadAllDevicesFamilies()
        {
            // Cast is deferred, so a family that is not a ContainersVer2System throws only when
            // enumeration reaches it.
            return LoadAllDevicesDescription().Select(item => item.DeviceFamily).Cast<ContainersVer2System>();
        }

        public DeviceDescription LoadDeviceDescriptionByDev(string dev)
        {
            // Uses ordinal matching; the main description comes first, so it wins over an
            // extension with the same Dev. Returns null when none matches.
            return LoadDevicesDescriptions().FirstOrDefault(item => string.Equals(item.Dev, dev, StringComparison.Ordinal))?.DeepClone();
        }

        private IEnumerable<DeviceDescription> LoadDevicesDescriptions()
        {
            // Extension models are read again on each call, whereas the name-uniqueness check ran
            // once in the constructor.
            return Enumerable.Repeat(_mainDeviceDescription, 1).Concat(
                _projectSettingsModelRepository.GetDeviceExtensionModels()
                    .OfType<DeviceExtensionModel>()
                    .Select(item => item.DeviceDescription));
        }

        private static void EnforceUniqueContainerNameInvariants(
            DeviceDescription mainDeviceDescription,
            IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            // Keeps one description per Dev (the first one, so the main one wins), skips families
            // that are not ContainersVer2System, then groups all their container descriptions by
            // Name; any group of two or more is a duplicate.
            var reusingContainerNames = Enumerable.Repeat(mainDeviceDescription, 1).Concat(
                    projectSettingsModelRepository.GetDeviceExtensionModels()
                        .OfType<DeviceExtensionModel>()
                        .Select(item => item.DeviceDescription))
                .GroupBy(item => item.Dev)
                .Select(item => item.First())
                .Select(item => item.DeviceFamily)
                .OfType<ContainersVer2System>()
                .SelectMany(item => item.ContainerDescriptions)
                .GroupBy(item => item.Name)
                .FirstOrDefault(item => item.Count() > 1);
            // Only the first duplicated name is reported.
            if (reusingContainerNames != null)
            {
                throw new InvalidOperationException(string.Format(Properties.Resources.ContainerNameNotUnique, reusingContainerNames.Key));
            }
        }
    }
}

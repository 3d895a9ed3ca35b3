/*
 * Maps device variable indices and descriptions to parameter locations inside device containers,
 * adjusted for each device's position on the bus. A lookup by a global variable index selects the
 * device description by its bus position, finds the matching input or output description and turns
 * it into a location. The FindAll methods do the same for every container parameter of every
 * device. Both paths end in CreateInstanceLocation, which keeps a position 0 location as it is and
 * renames the container for any other position.
 */
using System.Collections.Generic;
using System.Linq;
using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public class FindContainerParameterLocationService
    {
        /// <summary>
        /// Keyed by bus position; the indexer lookups below throw KeyNotFoundException when a
        /// variable refers to a position missing from this dictionary.
        /// </summary>
        private readonly Dictionary<DevicePositionOnBus, DeviceDescription> _deviceDescriptions;

        public FindContainerParameterLocationService(
            Dictionary<DevicePositionOnBus, DeviceDescription> deviceDescriptions)
        {
            _deviceDescriptions = deviceDescriptions;
        }

        public ParameterLocation FindByOutputVariableIndex(GlobalVariableIndex outputVariableIndex)
        {
            // The global index carries its bus position as a separate value; the cast lets it key
            // the dictionary and be passed on to CreateInstanceLocation.
            var index = (DevicePositionOnBus)outputVariableIndex.DevicePositionOnBus;

            return CreateInstanceLocation(
                _deviceDescriptions[index]
                    .OutputDescriptions
                    .Find(item => item.VariableIndex == outputVariableIndex.VariableIndex)
                    .CreateContainerParameterLocation(), index);
        }

        public ParameterLocation FindByInputVariableIndex(GlobalVariableIndex inputVariableIndex)
        {
            var index = (DevicePositionOnBus)inputVariableIndex.DevicePositionOnBus;

            return CreateInstanceLocation(
                _deviceDescriptions[index]
                    .InputDescriptions
                    .Find(item => item.VariableIndex == inputVariableIndex.VariableIndex)
                    .CreateContainerParameterLocation(), index);
        }

        public IEnumerable<ParameterLocation> FindAllInputParameterLocations()
        {
            var locations = new List<ParameterLocation>();
            // Distinct removes repeats only within one device's paths, so one template path still
            // yields one location per device, each renamed for its own position; paths with a null
            // or empty container name are dropped.
            foreach (var deviceDescription in _deviceDescriptions)
                locations.AddRange(deviceDescription.Value
                    .InputDescriptions
                    .GetContainerParameterPaths()
                    .Distinct()
                    .Where(item => !string.IsNullOrEmpty(item.ContainerName))
                    .Select(item => CreateInstanceLocation(item, deviceDescription.Key)));

            return locations;
        }

        public IEnumerable<ParameterLocation> FindAllOutputParameterLocations()
        {
            var locations = new List<ParameterLocation>();
            foreach (var deviceDescription in _deviceDescriptions)
                locations.AddRange(deviceDescription.Value
                    .OutputDescriptions
                    .GetContainerParameterPaths()
                    .Distinct()
                    .Where(item => !string.IsNullOrEmpty(item.ContainerName))
                    .Select(item => CreateInstanceLocation(item, deviceDescription.Key)));

            return locations;
        }

        private static ParameterLocation CreateInstanceLocation(ParameterLocation templateLocation,
            DevicePositionOnBus position)
        {
            // Position 0 keeps the template container name unchanged; for position 2, for example,
            // the name comes from CreateInstanceContainerName with the template name and 2, and
            // the parameter id is kept.
            if (position.PositionOnBus == 0)
                return templateLocation;

            return new ParameterLocation(
                DescriptionItem.CreateInstanceContainerName(templateLocation.ContainerName, (uint)position),
                templateLocation.ParameterId);
        }
    }
}

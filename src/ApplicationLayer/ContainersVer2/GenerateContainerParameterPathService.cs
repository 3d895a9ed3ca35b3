/*
 * Builds the displayed path of a container parameter. When the device instance has a non-zero
 * container modificator, the path is prefixed with a slot label.
 */
using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public class GenerateContainerParameterPathService : IGenerateContainerParameterPathService
    {
        private readonly IProjectSettingsModelRepository _adjustmentOptionsRepository;

        public GenerateContainerParameterPathService(IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _adjustmentOptionsRepository = projectSettingsModelRepository;
        }

        public string GetInstancePath(Guid modelId, string path)
        {
            // Zero means no slot, and the path is returned unchanged. A value of 2 gives the slot
            // label formatted with 2, then "->", then the path.
            var root = _adjustmentOptionsRepository.GetDeviceInstancelById(modelId);
            if (root.ContainerModificator != 0)
                path = string.Format(Resources.SlotWithNumber, root.ContainerModificator) + "->" + path;
            return path;
        }
    }
}

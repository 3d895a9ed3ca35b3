/*
 * Singleton specification that accepts a device description only when its device family reports
 * exactly 2 version containers; any other count, lower or higher, fails.
 */
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer
{
    internal sealed class MappingParameterSupportSpecification : ISpecification<DeviceDescription>
    {
        public static ISpecification<DeviceDescription> Instance { get; } = new MappingParameterSupportSpecification();

        private MappingParameterSupportSpecification()
        {
        }

        public bool IsSatisfied(DeviceDescription entity)
        {
            return entity.DeviceFamily.VersionContainers == 2;
        }
    }
}

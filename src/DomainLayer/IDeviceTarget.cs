/*
 * A deployable device target with group name, image, dev parameter value and device description,
 * plus deployment cleanup.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer;

public interface IDeviceTarget
{
    string GroupName { get; }

    Image Image { get; }

    string GetDevParameterValue();

    DeviceDescription GetDeviceDescription();

    void Deploy();

    void CleanupDeployment();
}

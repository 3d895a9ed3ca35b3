/*
 * Holds device targets: add, look up by dev value or group name, get the macro target, or all
 * targets but the macro one.
 */
namespace ProgramRelayFBD.DomainLayer;

public interface IDeviceTargetRepository
{
    void AddTarget(IDeviceTarget target);

    IDeviceTarget GetMacroTarget();

    IDeviceTarget GetByDevValue(string devParameterValue);

    IEnumerable<IDeviceTarget> GetAllButMacro();

    IEnumerable<IDeviceTarget> GetByGroupName(string groupName);
}

/*
 * Picks a device's reboot strategy: the default RebootDeviceStrategy when the description names
 * none, otherwise an instance of the named type. An unresolvable type name throws.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.DomainLayer.Behaviors;

internal sealed class RebootDeviceStrategyFactory
{
	internal IRebootDeviceStrategy Create(DeviceDescription deviceDescription)
	{
		var strategyName = deviceDescription.RebootDeviceStrategy;
		return string.IsNullOrEmpty(strategyName)
			? new RebootDeviceStrategy()
			: (IRebootDeviceStrategy)Activator.CreateInstance(Type.GetType(strategyName, true)!)!;
	}
}

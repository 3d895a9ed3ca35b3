/*
 * Walks a main device and its configured modules, yielding for each a configuration item, a device
 * handle to reach it, and whether it is the head. The base walk yields the main device first, then
 * modules in ascending slot order, skipping any module whose switch returns null. Subclasses
 * choose how a module is reached: by offsetting the bus address, by writing a selector parameter
 * through the main device, or not at all, yielding only the head.
 */
namespace ProgramRelayFBD.DomainLayer.Helper;

public abstract class BaseSwitchToEachDeviceService
{
	protected readonly Device _mainDevice;

	protected BaseSwitchToEachDeviceService(Device mainDevice)
	{
		_mainDevice = mainDevice;
	}

	public abstract Device? SwitchToHeadDevice();

	public abstract IDevice? SwitchToDevice(uint slotNumber, string name);

	public virtual IEnumerable<(ConfigurationItem configurationItem, IDevice device, bool isHeadDevice)> SwitchToEachDevice(DevicesConfiguration devicesConfiguration)
	{
		yield return (devicesConfiguration.GetMainDeviceConfiguration(), _mainDevice, isHeadDevice: true);
		IOrderedEnumerable<ConfigurationItem> orderedEnumerable = from item in devicesConfiguration.GetModuleDeviceConfigurations()
			orderby item.SlotNumber
			select item;
		foreach (ConfigurationItem configurationItem in orderedEnumerable)
		{
			IDevice device = SwitchToDevice(configurationItem.SlotNumber, configurationItem.DeviceDescription.Name);
			if (device != null)
			{
				yield return (configurationItem, device, isHeadDevice: false);
			}
		}
	}
}

internal sealed class SwitchToDeviceThroughAddressService : BaseSwitchToEachDeviceService
{
	public SwitchToDeviceThroughAddressService(Device mainDevice) : base(mainDevice)
	{
	}

	public override Device SwitchToHeadDevice()
	{
		return _mainDevice;
	}

	public override IDevice SwitchToDevice(uint slotNumber, string name)
	{
		Device device = (Device)_mainDevice.Clone();
		// Module address is the head address plus the slot: head 16 with slot 3 gives 19, while
		// the head device itself keeps its address because only the clone changes.
		device.AddressDevice = (int)(_mainDevice.AddressDevice + slotNumber);
		return device;
	}
}

internal sealed class SwitchToDeviceThroughDSelService : BaseSwitchToEachDeviceService
{
	private readonly Parameter _dSel;

	public SwitchToDeviceThroughDSelService(Device mainDevice, Parameter dSel) : base(mainDevice)
	{
		_dSel = dSel;
	}

	public override Device? SwitchToHeadDevice()
	{
		// Writing 0 to the selector routes the main device back to the head; a failed write
		// returns null.
		_dSel.Value = "0";
		if (!_mainDevice.OpenAndWrite(_dSel))
		{
			return null;
		}
		return _mainDevice;
	}

	public override IDevice? SwitchToDevice(uint slotNumber, string name)
	{
		// The selector value is the slot number; a failed write returns null, which makes the base
		// walk skip this slot.
		_dSel.Value = slotNumber.ToString();
		if (!_mainDevice.OpenAndWrite(_dSel))
		{
			return null;
		}
		return (Device)_mainDevice.Clone();
	}
}

internal sealed class SwitchToSingleDeviceService : BaseSwitchToEachDeviceService
{
	public SwitchToSingleDeviceService(Device mainDevice) : base(mainDevice)
	{
	}

	public override IEnumerable<(ConfigurationItem configurationItem, IDevice device, bool isHeadDevice)> SwitchToEachDevice(DevicesConfiguration devicesConfiguration)
	{
		yield return (devicesConfiguration.GetMainDeviceConfiguration(), _mainDevice, isHeadDevice: true);
	}

	public override Device SwitchToHeadDevice()
	{
		return _mainDevice;
	}

	public override IDevice SwitchToDevice(uint slotNumber, string name)
	{
		return _mainDevice;
	}
}

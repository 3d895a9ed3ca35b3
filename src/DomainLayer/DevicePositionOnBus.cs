/*
 * Wraps a device's unsigned position on the bus, with explicit conversions from uint and int and
 * back to uint.
 */
namespace ProgramRelayFBD.DomainLayer
{
    public struct DevicePositionOnBus
    {
        /// <summary>The position of the main device; extension modules follow it, one a slot.</summary>
        public static readonly DevicePositionOnBus None = new DevicePositionOnBus(0);

        public uint PositionOnBus => _devicePosition;
        private readonly uint _devicePosition;

        public DevicePositionOnBus(uint devicePositionOnBus)
        {
            _devicePosition = devicePositionOnBus;
        }

        public static explicit operator DevicePositionOnBus(uint devicePositionOnBus)
        {
            return new DevicePositionOnBus(devicePositionOnBus);
        }

        public static explicit operator DevicePositionOnBus(int devicePositionOnBus)
        {
            // In an unchecked context a negative value wraps around: -1 becomes 4294967295.
            return new DevicePositionOnBus((uint)devicePositionOnBus);
        }

        public static explicit operator uint(DevicePositionOnBus devicePositionOnBus)
        {
            return devicePositionOnBus._devicePosition;
        }
    }
}

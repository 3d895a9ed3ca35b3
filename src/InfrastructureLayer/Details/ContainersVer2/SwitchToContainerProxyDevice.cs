/*
 * Hands out the device to talk to: each slot gets a new DevicePrmProxy over the shared main device
 * and code page, while the head is the main device itself.
 */
using ProgramRelayFBD.DomainLayer.Helper;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2
{
    internal sealed class SwitchToContainerProxyDevice : BaseSwitchToEachDeviceService
    {
        private readonly int _encoding;

        public SwitchToContainerProxyDevice(Device mainDevice, int encoding)
            : base(mainDevice)
        {
            _encoding = encoding;
        }

        public override IDevice SwitchToDevice(uint slotNumber, string name)
            => new DevicePrmProxy(_mainDevice, slotNumber, name, _encoding);

        public override Device SwitchToHeadDevice()
            => _mainDevice;
    }
}

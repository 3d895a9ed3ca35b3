/*
 * A device target built from a device description, with the image supplied by the caller stored in
 * Image.
 */
namespace ProgramRelayFBD.DomainLayer
{
    using Owen.ProgrammableRelay;
    using System.Drawing;

    public sealed class DeviceTarget : BaseDeviceTarget
    {
        public DeviceTarget(DeviceDescription deviceDescription, Image deviceImage) : base(deviceDescription)
        {
            this.Image = deviceImage;
        }
    }
}

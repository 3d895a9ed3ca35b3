// Device stand-in (the controller is not rebuilt): what a controller of the container family answers besides a relay's registers.
using System.Xml.Linq;

namespace RelayDevice
{
    internal sealed partial class Relay
    {
        /// <summary>Holding registers of a controller's firmware version, which it is checked by before a program is written: an ASCII text.</summary>
        public const ushort FirmwareVersionRegister = 0xEF10;

        /// <summary>
        /// A description whose family is of the container kind (<c>ContainersVer2System</c>) makes the relay a controller: it
        /// speaks Modbus only, so it has no parameters of the relays' exchange (DEV, VER), by which it would pass for a relay.
        /// </summary>
        private void DescribeController(XElement description, string version)
        {
            XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
            if ((string?)description.Element("DeviceFamily")?.Attribute(xsi + "type") != "ContainersVer2System")
                return;
            _parameters.Clear();
            WriteText(FirmwareVersionRegister, version);
        }
    }
}

using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    /// <summary>
    /// The passwords of the devices, by serial number, for the session only: a password the user entered is not asked for
    /// again, and a device that refused the empty password is remembered as protected. Nothing is written to disk.
    /// </summary>
    internal sealed class DevicesPasswordRepository : IDevicesPasswordRepository
    {
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>();
        private readonly HashSet<string> _protectedDevices = new HashSet<string>();

        public void StorePassword(string deviceSerialNumber, string password)
        {
            _passwords[deviceSerialNumber] = password;
        }

        /// <summary>The password stored for the device, or null.</summary>
        public string LoadPasswordBySerialNumber(string deviceSerialNumber)
        {
            return _passwords.TryGetValue(deviceSerialNumber, out var password) ? password : null;
        }

        public bool IsKnownToHavePassword(string deviceSerialNumber)
        {
            return _protectedDevices.Contains(deviceSerialNumber);
        }

        public void RememberAsPasswordProtected(string deviceSerialNumber)
        {
            _protectedDevices.Add(deviceSerialNumber);
        }
    }
}

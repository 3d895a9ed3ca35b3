/*
 * Wraps an IDevice for communication with a relay. Boolean failures from writes and reads become
 * InvalidOperationException carrying a message. Loader version numbers reported by the device are
 * checked against the device description. Port and transmit calls pass straight through.
 */
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class DeviceCommunication : IDeviceCommunication
    {
        private readonly IDevice _device;
        private readonly DeviceDescription _deviceDescription;

        public DeviceCommunication(IDevice device, DeviceDescription deviceDescription)
        {
            _device = device;
            _deviceDescription = deviceDescription;
        }

        public void WriteParameter(IParameter parameter, string failureMessage)
        {
            // The cast requires the concrete Parameter type; any other IParameter implementation
            // makes it throw InvalidCastException.
            if (!_device.WriteParameter((Parameter)parameter))
            {
                throw new InvalidOperationException(failureMessage);
            }
        }

        public void SendLoadCmd(bool isChecking = false)
        {
            _device.SendLoadCmd(isChecking);
        }

        /// <summary>
        /// Reads the parameter, then accepts it if its value equals any entry of values, ignoring
        /// case. Example: Value "ON" with values {"on", "off"} passes. An empty values sequence
        /// makes All true, so it always throws.
        /// </summary>
        public void CheckParameterValue(IParameter parameter, IEnumerable<string> values, string failureMessage)
        {
            if (!_device.ReadParameter((Parameter)parameter))
            {
                // A read failure reports the parameter's own Error text, not failureMessage.
                throw new InvalidOperationException(parameter.Error);
            }
            if (values.All(item => !string.Equals(parameter.Value, item, StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException(failureMessage);
            }
        }

        public void OpenPort()
        {
            _device.OpenPort();
        }

        public bool Transmit(IEnumerable<byte> dataSend, out byte[] dataReceive, byte endByte)
        {
            return _device.Transmit(dataSend, out dataReceive, endByte);
        }

        public bool TryClosePort()
        {
            return _device.TryClosePort();
        }

        /// <summary>
        /// The device version is checked before the loader version, so only the first mismatch is
        /// reported. In each message the received number comes first and the expected one second.
        /// </summary>
        public void CheckLoaderDeviceVersions(ushort loaderDeviceVersion, ushort loaderVersion)
        {
            if (_deviceDescription.LoaderDeviceVersion != loaderDeviceVersion)
            {
                throw new InvalidOperationException(string.Format(Resources.String289,
                    loaderDeviceVersion, _deviceDescription.LoaderDeviceVersion));
            }

            if (_deviceDescription.LoaderVersion != loaderVersion)
            {
                throw new InvalidOperationException(string.Format(Resources.String290,
                    loaderVersion, _deviceDescription.LoaderVersion));
            }
        }
    }
}

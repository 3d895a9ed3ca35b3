/*
 * Builds one colon-separated route string per remote slave device, pairing each device with the
 * interface description whose Name equals its InterfaceName. PackRoutes formats seven fields in
 * order: input interface mask, a constant zero, the device's position as input address, output
 * interface mask, output port, device address and a one-letter protocol code. Each field comes
 * from a static helper that checks its input and throws on an unsupported protocol or interface
 * type or an out-of-range value. The result is a lazy sequence, so these exceptions surface while
 * it is enumerated, not when PackRoutes is called.
 */
using ProgramRelayFBD.Annotations;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master
{
    [UsedImplicitly]
    internal sealed class MasterUgmPacker
    {
        /// <summary>
        /// One-letter protocol codes written as the last route field; GetOutputProtocol picks one
        /// per ModbusProtocol value.
        /// </summary>
        const string ModbusAsciiProtocol = "A";
        const string ModbusRtuProtocol = "R";
        const string TcpIpPortProtocol = "P";
        private const string ZeroReceiveByte = "0";

        /// <summary>
        /// Separator placed between the seven route fields through the {7} placeholder.
        /// </summary>
        private const string MaskDevisor = ":";

        internal IEnumerable<String> PackRoutes(IEnumerable<RemoteSlaveDeviceModel> remoteSlaveDevices,
            IEnumerable<InterfaceDescription> interfaceDescriptions)
        {
            // Materialized once, when PackRoutes is called, so each device's lookup scans a list
            // instead of re-enumerating the caller's sequence.
            var interfaceDescriptionList = interfaceDescriptions.ToList();
            // The Select index becomes the input slave address, so a device's route depends on its
            // position in the sequence.
            return remoteSlaveDevices.Select((slaveDevice, deviceNumber) =>
            {
                  // A device whose InterfaceName matches no description throws
                  // InvalidOperationException when its route is produced.
                  var interfaceDescription = interfaceDescriptionList.FirstOrDefault(item => item.Name.Equals(slaveDevice.InterfaceName))
                                               ?? throw new InvalidOperationException();
                // Example: an RS485 device at index 0, on an interface with InputNumber 9 and
                // OutputNumber 2, with Address 17 and ASCII protocol, gives "0200:0:0:4:0:11:A".
                return string.Format("{0}{7}{1}{7}{2}{7}{3}{7}{4}{7}{5}{7}{6}",
                    GetInputInterfaceMask(interfaceDescription),
                    ZeroReceiveByte,
                    GetInputSlaveDeviceAddress(deviceNumber),
                    GetOutputInterfaceMask(slaveDevice, interfaceDescription),
                    GetOutputPort(slaveDevice),
                    GetOutputSlaveDeviceAddress(slaveDevice),
                    GetOutputProtocol(slaveDevice),
                    MaskDevisor
                );
            });
        }

        private static string GetInputInterfaceMask(InterfaceDescription interfaceDescription)
        {
            // Only InputNumber 8 through 15 yields a mask inside 0x100..0x8000. Shifting 1 by 9
            // gives 0x200, which is written with four hex digits as "0200". A mask outside the
            // range is put into the exception message in hex.
            var mask = (uint) (1 << interfaceDescription.InputNumber);
            if (mask < 0x100 || mask > 0x8000)
                throw new ArgumentOutOfRangeException(Resources.MasterInputNumberMaskIsOutsideOfAllowedRange +
                                                      ": " + mask.ToString("X"));
            return $"{mask:X4}";
        }

        private static string GetInputSlaveDeviceAddress(int deviceNumber)
        {
            // Indexes above 255 throw. The index is written in hex without padding, so 10 becomes
            // "A".
            if (deviceNumber > byte.MaxValue)
                throw new ArgumentOutOfRangeException(nameof(deviceNumber));
            return $"{deviceNumber:X}";
        }

        private static string GetOutputInterfaceMask(RemoteSlaveDeviceModel device,
            InterfaceDescription interfaceDescription)
        {
            // Rejects any protocol other than ASCII, RTU or TCP/IP before the mask is chosen by
            // interface type.
            if (device.Protocol != ModbusProtocol.Ascii && device.Protocol != ModbusProtocol.Rtu &&
                device.Protocol != ModbusProtocol.TcpIp)
                throw new NotSupportedException(device.Name + " - " + device.Protocol);

            return device.InterfaceType switch
            {
                InterfaceType.RS485 => GetInterfaceMaskForRs485(interfaceDescription),
                InterfaceType.Ethernet => GetInterfaceMaskForEthernet(device.IpAddress),
                _ => throw new NotSupportedException(device.Name + " - " + device.InterfaceType)
            };

            static string GetInterfaceMaskForRs485(InterfaceDescription interfaceDescription)
            {
                // RS485 sets one bit per output and writes it in unpadded hex, so OutputNumber 2
                // gives "4".
                var mask = (uint) (1 << interfaceDescription.OutputNumber);
                return $"{mask:X}";
            }

            static string GetInterfaceMaskForEthernet(System.Net.IPAddress ipAddress)
            {
                // Ethernet writes the first four address bytes as two hex digits each, giving
                // eight characters.
                var addressBytes = ipAddress.GetAddressBytes();
                return $"{addressBytes[0]:X2}{addressBytes[1]:X2}{addressBytes[2]:X2}{addressBytes[3]:X2}";
            }
        }

        private static string GetOutputPort(RemoteSlaveDeviceModel device)
        {
            if (device.Protocol != ModbusProtocol.Ascii && device.Protocol != ModbusProtocol.Rtu &&
                device.Protocol != ModbusProtocol.TcpIp)
                throw new NotSupportedException(device.Name + " - " + device.Protocol);
            // RS485 routes carry port "0". Ethernet writes Port in unpadded hex, so 502 becomes
            // "1F6".
            return device.InterfaceType switch
            {
                InterfaceType.RS485 => "0",
                InterfaceType.Ethernet => device.Port.ToString("X"),
                _ => throw new NotSupportedException(device.Name + " - " + device.InterfaceType)
            };
        }

        private static string GetOutputSlaveDeviceAddress(RemoteSlaveDeviceModel device) //HEX
        {
            // Addresses above 255 throw. The address is written in unpadded hex, so 17 becomes
            // "11".
            if (device.Address > 255)
                throw new ArgumentOutOfRangeException(device.Name + " - " + nameof(device.Address) + " " +
                                                      device.Address);
            return device.Address.ToString("X");
        }

        private static string GetOutputProtocol(RemoteSlaveDeviceModel device)
        {
            if (device.Protocol != ModbusProtocol.Ascii && device.Protocol != ModbusProtocol.Rtu &&
                device.Protocol != ModbusProtocol.TcpIp)
                throw new NotSupportedException(device.Name + " - " + device.Protocol);
            return device.Protocol switch
            {
                ModbusProtocol.Ascii => ModbusAsciiProtocol,
                ModbusProtocol.Rtu => ModbusRtuProtocol,
                ModbusProtocol.TcpIp => TcpIpPortProtocol,
                _ => throw new NotSupportedException(device.Name + " - " + device.Protocol)
            };
        }
    }
}

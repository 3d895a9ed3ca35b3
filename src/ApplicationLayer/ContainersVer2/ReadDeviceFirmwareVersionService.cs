/*
 * Reads the firmware version from a device over Modbus. It builds a master and a connection from
 * the device's connection service, stores the read result in the device's Ver parameter, and
 * parses that value into a FirmwareVersion.
 */
using Modbus.Device;
using Owen.MxProtocolCommon.Connections;
using Owen.MxProtocolCommon.DataConverters;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.Properties;
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public class ReadDeviceFirmwareVersionService : IReadDeviceFirmwareVersionService
    {
        
        public async System.Threading.Tasks.Task<FirmwareVersion> ReadByDevice(IDevice device, string deviceName)
        {
            // Both factory calls below take the concrete Device type, so other IDevice
            // implementations are rejected up front.
            if(device as Device == null)
                throw new InvalidOperationException();

            var ver = new StringConverter(8 * 2) as StringConverter;
            IModbusMaster master = device.ConnectionService.CreateModbusMaster(device as Device, -1);
            var connection = device.ConnectionService.CreateModbusConnection(device as Device);
            var parameter = device.Ver;
            parameter.Value = await connection.ReadParameter(master, 0xEF10, 16, ver, CancellationToken.None)
                .WithAggregatedExceptions();

            if (!string.IsNullOrEmpty(device.Ver.Error))
                throw new ValidationException(
                    string.Format(Resources.DeviceParameterCanNotBeReaded, device.Ver.Name, deviceName, device.Ver.Error));

            // A missing or badly formatted version string becomes a ValidationException naming the
            // parameter, the device and the value.
            try
            {
                return FirmwareVersion.FromString(device.Ver.Value, false);
            }
            catch (Exception e) when (e is ArgumentNullException || e is FormatException)
            {
                throw new ValidationException(string.Format(Resources.WrongDeviceFirmwareVersionFormat, device.Ver.Name, deviceName, device.Ver.Value));
            }
        }
    }
}

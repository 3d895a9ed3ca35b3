/*
 * Reads the device's version parameter and turns it into a FirmwareVersion. A read error reported
 * by the device, or a value that cannot be parsed, becomes a ValidationException whose message
 * names the parameter and the device.
 */
namespace ProgramRelayFBD.ApplicationLayer;

using System;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using DomainLayer.FirmwareAggregate;
using Properties;

public class ReadDeviceFirmwareVersionService : IReadDeviceFirmwareVersionService
{
    public async Task<FirmwareVersion> ReadByDevice(IDevice device, string deviceName)
    {
        var verParameter = device.Ver;

        device.OpenAndRead(verParameter);

        if (string.IsNullOrEmpty(verParameter.Error) is false) 
            throw new ValidationException(string.Format(Resources.DeviceParameterCanNotBeReaded, device.Ver.Name, deviceName, verParameter.Error));

        try
        {
            // The parse runs synchronously; Task.FromResult only wraps its result to fit the async
            // signature.
            return await Task.FromResult(FirmwareVersion.FromString(verParameter.Value, false));
        }
        catch (Exception exception) when (exception is ArgumentNullException or FormatException)
        {
            throw new ValidationException(string.Format(Resources.WrongDeviceFirmwareVersionFormat, device.Ver.Name, deviceName, verParameter.Value));
        }
    }
}

/*
 * Single asynchronous Write operation whose only input is an IFirmwareView.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSystemFiles;

public interface IWriteDeviceSystemFilesService
{
    Task Write(IFirmwareView firmwareView);
}

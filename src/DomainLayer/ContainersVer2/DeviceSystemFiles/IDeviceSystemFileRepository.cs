/*
 * Loads device system files for a dev value as a cancellable async stream, or counts them.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;

public interface IDeviceSystemFileRepository
{
    IAsyncEnumerable<DeviceSystemFile> LoadByDevValue(string devValue, 
        CancellationToken token = default);

    Task<int> CountByDevValue(string devValue);
}

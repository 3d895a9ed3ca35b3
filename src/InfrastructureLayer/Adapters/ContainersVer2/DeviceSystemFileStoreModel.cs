/*
 * Holds a device system file's descriptor entry as strings for JSON storage, built from a domain
 * DeviceSystemFile.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

public class DeviceSystemFileStoreModel
{
    public string FileName { get; init; }
    public string FilePath { get; init; }
    public string IdxModBus { get; init; }

    internal static DeviceSystemFileStoreModel From(DeviceSystemFile systemFile)
    {
        return new DeviceSystemFileStoreModel
        {
            FileName = systemFile.Name,
            FilePath = systemFile.Path,
            IdxModBus = $"0x{systemFile.AddressByModbus:X}"
        };
    }
}

/*
 * Extracts all device resources, or only the firmware files, to a path.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IExtractDeviceResourcesService
{
	void ExtractAllResourcesTo(string path);
	void ExtractFirmwareFilesTo(string path);
}

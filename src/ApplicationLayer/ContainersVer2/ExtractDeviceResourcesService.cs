/*
 * Pulls files out of the zip device package whose path is given to the constructor, using
 * DotNetZip. Each call opens the archive afresh and disposes it afterwards. One method unpacks
 * everything, and the other unpacks only the firmware version file and, if present, the firmware
 * image.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.Properties;
using System.IO;
using System.Linq;
using Ionic.Zip;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public class ExtractDeviceResourcesService : IExtractDeviceResourcesService
{
    private readonly string _devicePacketFileName;

    public ExtractDeviceResourcesService(string devicePacketFileName)
    {
        _devicePacketFileName = devicePacketFileName;
    }

    public void ExtractAllResourcesTo(string path)
    {
        using ZipFile zip = new ZipFile(_devicePacketFileName);
        // Existing files at the target are overwritten without prompting, so repeated extraction
        // into the same folder replaces older copies.
        zip.ExtractAll(path, ExtractExistingFileAction.OverwriteSilently);
    }

    public void ExtractFirmwareFilesTo(string path)
    {
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        using ZipFile zip = new ZipFile(_devicePacketFileName);
        // The entry name is compared exactly and case-sensitively against the full entry path, so
        // only a root-level "firmware.ver" matches.
        ZipEntry firmwareVersion = zip.Entries.FirstOrDefault(item => string.Equals(item.FileName, "firmware.ver"));
        if (firmwareVersion == null)
        {
            throw new FirmwareNotFoundException(Resources.FirmwareFileIsMissingInPackage);
        }

        firmwareVersion.Extract(path, ExtractExistingFileAction.OverwriteSilently);

        // The firmware image is optional: when the entry is absent, nothing is extracted and no
        // error is raised.
        ZipEntry firmwareFile = zip.Entries.FirstOrDefault(item => string.Equals(item.FileName, "firmware.fw"));
        firmwareFile?.Extract(path, ExtractExistingFileAction.OverwriteSilently);
    }
}

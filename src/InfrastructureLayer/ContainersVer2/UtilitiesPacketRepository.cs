using System;
using System.IO;
using Ionic.Zip;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// The packets of device utilities (the program builder and its files), one zip archive a version,
    /// kept as <c>Utils\&lt;version&gt;.zip</c> in the folder of the device packets.
    /// </summary>
    public sealed class UtilitiesPacketRepository : IUtilitiesPacketRepository
    {
        /// <summary>Unpacks the utilities of the version into the folder, replacing the files already there.</summary>
        /// <exception cref="UtilPacketNotFoundException">No packet of that version.</exception>
        /// <exception cref="UtilPacketNotExtractedException">The packet could not be unpacked.</exception>
        public void Unpack(string utilsPacketVersion, string path)
        {
            var fileName = Path.Combine(OwenLogicFolderPath.DeviceBinPacketsPath, "Utils", utilsPacketVersion + ".zip");
            if (!File.Exists(fileName))
                throw new UtilPacketNotFoundException(fileName);

            try
            {
                Directory.CreateDirectory(path);
                using (var zipFile = ZipFile.Read(fileName))
                    zipFile.ExtractAll(path, ExtractExistingFileAction.OverwriteSilently);
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or ZipException)
            {
                throw new UtilPacketNotExtractedException(fileName, exception);
            }
        }
    }
}

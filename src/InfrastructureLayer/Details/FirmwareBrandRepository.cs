/*
 * Builds firmware for a device by pairing an image file with a version string. The image comes
 * from the current brand's target source, and the version comes from the version map given at
 * construction. Both lookups use the description's LoaderDeviceVersion. LoadByDeviceDescription
 * reads the whole stream into memory and takes the version from
 * LoadVersionOnlyByDeviceDescription, so both always resolve the same loader version.
 */
using System.Collections.Generic;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.PresentationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public class FirmwareBrandRepository : IFirmwareRepository
    {
        private readonly List<VersionSchema> _mapVersions;

        internal FirmwareBrandRepository(List<VersionSchema> mapVersions)
        {
            _mapVersions = mapVersions;
        }

        #region IFirmwareRepository Members

        public Firmware LoadByDeviceDescription(DeviceDescription description)
        {
            using (var stream = Brand.Current.GetTargetsSource().GetFileFirmware(description.LoaderDeviceVersion))
            {
                // No firmware file for this loader version is reported as a null result, not as an
                // exception.
                if (stream == null)
                {
                    return null;
                }

                var result = new byte[stream.Length];
                // Rewinds to the start so the buffer, sized from the stream Length, is filled from
                // the first byte.
                stream.Position = 0;
                stream.Read(result, 0, result.Length);
                return new Firmware(LoadVersionOnlyByDeviceDescription(description), result);
            }
        }

        public FirmwareVersion LoadVersionOnlyByDeviceDescription(DeviceDescription description)
        {
            // The version text is looked up in the constructor's map by loader version, then
            // parsed into a FirmwareVersion.
            return FirmwareVersion.FromString(
                ExtensionMethods.GetVersionScheme(_mapVersions, description.LoaderDeviceVersion).Version,
                false);
        }

        #endregion
    }
}

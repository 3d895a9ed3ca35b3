using CommandProcessor;

namespace ProgramRelayFbd.Messages.CommandResults
{
    /// <summary>
    /// What an add-on needs to build and write the project: the main device, its loader, the
    /// firmware that can write the system application, and whether a program key is set (null when
    /// the device takes no key).
    /// </summary>
    public sealed class GetProjectSettingsResultVer2 : CommandResult
    {
        public bool? HasProgramKey { get; }

        public ushort LoaderDeviceVersion { get; }

        public ushort LoaderVersion { get; }

        public string DeviceName { get; }

        public string Dev { get; }

        public string FirmwareVersion { get; }

        public byte[] FirmwareData { get; }

        public int VersionContainers { get; }

        public int CodePage { get; }

        public GetProjectSettingsResultVer2(bool? hasProgramKey, ushort loaderDeviceVersion, ushort loaderVersion, string deviceName, string dev,
            string firmwareVersion, byte[] firmwareData, int versionContainers, int codePage)
        {
            HasProgramKey = hasProgramKey;
            LoaderDeviceVersion = loaderDeviceVersion;
            LoaderVersion = loaderVersion;
            DeviceName = deviceName;
            Dev = dev;
            FirmwareVersion = firmwareVersion;
            FirmwareData = firmwareData;
            VersionContainers = versionContainers;
            CodePage = codePage;
        }
    }
}

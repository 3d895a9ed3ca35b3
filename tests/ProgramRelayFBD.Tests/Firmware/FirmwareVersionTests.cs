using System;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.InfrastructureLayer.Details;
using Xunit;

namespace ProgramRelayFBD.Tests.Firmware
{
    /// <summary>
    /// Writing firmware compares the version the device reports with the version of the shipped firmware file:
    /// both texts must be read the same way, a file whose build is "*" must be refused when asked, and the
    /// comparison of the major and minor parts must ignore the build.
    /// </summary>
    public class FirmwareVersionTests
    {
        [Theory]
        [InlineData("v1.2.3-beta", 1, 2, 3)]
        [InlineData("V2.10+42", 2, 10, -1)]
        [InlineData("1.2.*", 1, 2, -1)]
        public void FromString_ReadsTheVersionOutOfTheDeviceText(string text, int major, int minor, int build)
        {
            var version = FirmwareVersion.FromString(text);

            Assert.Equal(build < 0 ? new Version(major, minor) : new Version(major, minor, build), version.ToVersion());
        }

        [Fact]
        public void FromString_RefusesAnAsteriskBuildWhenAsked()
        {
            Assert.Throws<FirmwareVersionContainsAsteriskException>(() => FirmwareVersion.FromString("1.2.*", true));
        }

        [Theory]
        [InlineData("", typeof(ArgumentNullException))]
        [InlineData("firmware", typeof(FormatException))]
        public void FromString_RefusesTextWithoutAVersion(string text, Type exception)
        {
            Assert.Throws(exception, () => FirmwareVersion.FromString(text));
        }

        [Fact]
        public void EqualsByMajorMinor_IgnoresTheBuild()
        {
            var device = FirmwareVersion.FromString("v1.2.3");

            Assert.True(device.EqualsByMajorMinor(FirmwareVersion.FromString("1.2.7")));
            Assert.False(device.EqualsByMajorMinor(FirmwareVersion.FromString("1.3.3")));
        }

        [Fact]
        public void TheFirmwareShippedForTheDevicesLoader_IsFoundWithTheVersionOfTheVersionMap()
        {
            var repository = new FirmwareBrandRepository(new LoadDeviceVersionMapService().Load().ToList());

            var firmware = repository.LoadByDeviceDescription(new DeviceDescription { LoaderDeviceVersion = 0 });

            Assert.NotNull(firmware);
            Assert.Equal(new Version(1, 0), firmware.Version.ToVersion());
        }
    }
}

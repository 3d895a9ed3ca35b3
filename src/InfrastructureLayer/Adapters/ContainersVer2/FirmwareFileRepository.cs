/*
 * Loads a device's firmware from its description package, which is a zip archive under the user's
 * application data folder. The package is found by its Dev value. The version is read from the
 * package's firmware.ver entry, and the firmware bytes from its firmware.fw entry. The
 * version-only lookup instead reads firmware.ver from a fixed firmware folder. Missing folders or
 * entries, and version text that cannot be parsed, surface as exceptions.
 */
using Ionic.Zip;

using Owen.ProgrammableRelay;

using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	public class FirmwareFileRepository : IFirmwareRepository
	{
		private readonly DeviceDescriptionFileRepository _deviceDescriptionFileRepository;

		public FirmwareFileRepository(
			DeviceDescriptionFileRepository deviceDescriptionFileRepository)
			=> _deviceDescriptionFileRepository =
				deviceDescriptionFileRepository
					?? throw new ArgumentNullException(nameof(deviceDescriptionFileRepository));

		public Firmware LoadByDeviceDescription(DeviceDescription description)
		{
			var (deviceDescription, deviceDescriptionPath) = LoadDeviceDescriptionByDev(description.Dev);
			// When no package matches, SingleOrDefault gives the default tuple, with a null
			// description and a null path, so the method returns null. If two packages share the
			// same Dev, SingleOrDefault throws instead.
			if ((deviceDescription, deviceDescriptionPath).Equals(default((DeviceDescription, string))))
				return null;

			using var zipFile = new ZipFile(deviceDescriptionPath);

			// The version is read before the binary. A package without firmware.ver therefore
			// fails with FirmwareNotFoundException before anything is extracted.
			var firmwareVersion = LoadFirmwareVersion(zipFile);

			using var firmwareFileStream = new MemoryStream();
			// The entry name must match exactly, case included. If no firmware.fw entry exists,
			// the null-conditional call skips extraction and the Firmware gets an empty byte
			// array.
			zipFile.Entries.FirstOrDefault(item => string.Equals(item.FileName, "firmware.fw"))?.Extract(firmwareFileStream);

			return new Firmware(firmwareVersion, firmwareFileStream.ToArray());
		}

		public FirmwareVersion LoadVersionOnlyByDeviceDescription(DeviceDescription description)
		{
			// The description argument is not used. The result comes from the same firmware.ver
			// file for every device.
			var path = Path.Combine(OwenLogicFolderPath.OwenLogicFirmwaresPath, "firmware.ver");
			if (File.Exists(path) == false)
				throw new InvalidOperationException(Resources.FirmwareFileReadingError);

			using var fileReader = File.OpenText(path);
			try
			{
				// Only the first line is parsed. An ArgumentNullException or FormatException from
				// parsing is rethrown as a FormatException carrying the reading-error text.
				return FirmwareVersion.FromString(fileReader.ReadLine(), true);
			}
			catch (Exception exception) when (exception is ArgumentNullException or FormatException)
			{
				throw new FormatException(Resources.FirmwareFileReadingError);
			}
		}

		private (DeviceDescription deviceDescription, string deviceDescriptionPath) LoadDeviceDescriptionByDev(string dev)
		{
			var path = Path.Combine(Application.UserAppDataPath, @"BinPackets\PR");

			if (Directory.Exists(path) == false)
				throw new InvalidOperationException();

			// Dev values are compared with current-culture, case-sensitive rules.
			return _deviceDescriptionFileRepository.LoadFromPath(path).SingleOrDefault(item => string.Equals(item.deviceDescription.Dev, dev, StringComparison.CurrentCulture));
		}

		private static FirmwareVersion LoadFirmwareVersion(ZipFile zipFile)
		{
			var firmwareVersionEntry = zipFile.Entries.FirstOrDefault(item => string.Equals(item.FileName, "firmware.ver"));
			if (firmwareVersionEntry == null)
				throw new FirmwareNotFoundException(Resources.FirmwareFileIsMissingInPackage);

			using var firmwareVersionFileStream = new MemoryStream();
			firmwareVersionEntry.Extract(firmwareVersionFileStream);
			// Extract leaves the stream at its end. Without rewinding, the reader would see no
			// text.
			firmwareVersionFileStream.Position = 0;
			using var reader = new StreamReader(firmwareVersionFileStream);
			try
			{
				return FirmwareVersion.FromString(reader.ReadLine(), true);
			}
			catch (Exception exception) when (exception is ArgumentNullException or FormatException)
			{
				throw new FormatException(Resources.FirmwareFileReadingError);
			}
		}
	}
}

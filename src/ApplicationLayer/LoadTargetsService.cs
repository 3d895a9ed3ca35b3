/*
 * Collects device targets from three sources and returns them as one lazy sequence: targets
 * supplied by the current brand, descriptions in *.tag files under the Targets folder, and zipped
 * packets in the user's BinPackets\PR data folder. The first two are rebuilt on each enumeration
 * through Load, which parses a description and attaches an image taken from the executable's
 * folder. Packet targets are built once per instance and cached by device name. Each packet target
 * carries a command that unpacks the utilities packet for its family and a command that deletes
 * the unpacked folder again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using Owen.ProgrammableRelay.Exceptions;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using System.Diagnostics;
using System.Windows.Forms;
using Properties=ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer
{
	/// <summary>
	///     Утилита для загрузки устройств целевой платформы.
	/// </summary>
	internal sealed class LoadTargetsService
	{
		/// <summary>
		/// Загружает целевые платформы из папки Targets. </summary>
		private static IEnumerable<IDeviceTarget> LoadAllFromTargetsFolder()
		{
			// The folder is resolved against the application base directory, so the result does
			// not depend on the current working directory.
			var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Targets");
			if (!Directory.Exists(folder))
			{
				// A missing folder yields an empty sequence rather than an error.
				yield break;
			}

			// The search includes subfolders; GetFiles returns full paths, so the Combine below
			// leaves each path as it is.
			foreach (var file in Directory.GetFiles(folder, "*.tag", SearchOption.AllDirectories))
			{
				// The stream is disposed when the iterator resumes for the next file, after Load
				// has produced its target from it.
				using var stream = File.OpenRead(Path.Combine(folder, file));
				yield return Load(stream);
			}
		}

		/// <summary>
		/// Загружает встроенные целевые платформы. </summary>
		private static IEnumerable<IDeviceTarget> LoadEmbeddedTargets() => Brand.Current.GetTargetsSource()?.GetTargets().Where(item => item != null).Select(Load) ?? Enumerable.Empty<IDeviceTarget>();

		/// <summary>
		/// Получает устройства из папки BinPackets. </summary>
		private IEnumerable<IDeviceTarget> LoadAllFromPacketsFolder()
		{
			// Once filled, the cache is returned as is, so packets added to the folder later are
			// not picked up by this instance.
			if (_deviceTargets.Any())
			{
				return _deviceTargets.Values;
			}

			// Packets are read from a per-user folder under the application's user data path, not
			// from the install folder.
			var path = Path.Combine(Application.UserAppDataPath, "BinPackets\\PR");

			if (Directory.Exists(path))
			{
				foreach ((var deviceDescription, var fileName) in _deviceDescriptionFileRepository.LoadFromPath(path))
				{
					// Two packets with the same Dev value stop loading with an exception; targets
					// added before it stay cached, so a later call returns that partial set
					// through the early return above.
					if (_deviceTargets.ContainsKey(deviceDescription.Dev))
					{
						throw new DeviceDescriptionException(string.Format(Properties.Resources.DeviceAlreadyExists, deviceDescription.Dev));
					}

					// Variable indexes are assigned before the target is built, so the description
					// handed to the target already carries them.
					deviceDescription.AssignInputVariableIndexes();
					deviceDescription.AssignOutputVariableIndexes();
					// The archive is opened here only to read the device image and is disposed at
					// the end of this iteration; the extractor receives just the file name.
					using var zipFile = new ZipFile(fileName);
					var extractor = new ExtractDeviceResourcesService(fileName);
					// Deployment is deferred: the command captures this iteration's description
					// and unpacks the utilities only when executed.
					var deploymentCommand = new ActionCommand(() =>
					{
						DeployUtils(deviceDescription);
					});
					var cleanupCommand = new ActionCommand(CleanupDeployment);
					// Throws if the archive has no entry matching the description's image name,
					// which aborts the whole packet scan.
					var image = ExtractDeviceImage(deviceDescription.Image, zipFile);
					var target = new ContainersDeviceTarget(deviceDescription, extractor, deploymentCommand, cleanupCommand, image);
					_deviceTargets.Add(deviceDescription.Dev, target);
				}
			}

			return _deviceTargets.Values;
		}

		private static Bitmap ExtractDeviceImage(string imageFileName, ZipFile zipFile)
		{
			// Both the wanted name and every entry name are expanded to full paths against the
			// current directory, so separator style and letter case do not matter; for example
			// "img/dev.png" matches "IMG\dev.png".
			string imagePath = Path.GetFullPath(imageFileName);
			ZipEntry imageZipEntry = zipFile.Entries.FirstOrDefault(item => string.Equals(Path.GetFullPath(item.FileName), imagePath, StringComparison.OrdinalIgnoreCase));
			if (imageZipEntry == null)
			{
				throw new InvalidOperationException(string.Format(Properties.Resources.ZippedDeviceImageNotFound, zipFile.Name, imageFileName));
			}

			using var stream = new MemoryStream();
			imageZipEntry.Extract(stream);
			// The returned Bitmap is a copy, so it does not depend on the memory stream disposed when this method returns.
			using var source = new Bitmap(stream);
			return new Bitmap(source);
		}

		/// <summary>
		/// The cast requires the description's family to be ContainersVer2System; that family's
		/// utilities packet version is unpacked into the shared device bin folder.
		/// </summary>
		private void DeployUtils(DeviceDescription deviceDescription) => _utilsPacketRepository.Unpack(((ContainersVer2System) deviceDescription.DeviceFamily).UtilsPacketVersion, OwenLogicFolderPath.OwenLogicBinDevicePath);

		private static void CleanupDeployment()
		{
			// A missing folder makes cleanup a no-op; files are deleted one by one before the
			// recursive directory delete.
			if (Directory.Exists(OwenLogicFolderPath.OwenLogicBinDevicePath))
			{
				foreach (string file in Directory.GetFiles(OwenLogicFolderPath.OwenLogicBinDevicePath, "*", SearchOption.AllDirectories))
				{
					File.Delete(file);
				}

				Directory.Delete(OwenLogicFolderPath.OwenLogicBinDevicePath, true);
			}
		}

		/// <summary>
		///     Создает DTO о целевой платформе.
		/// </summary>
		/// <param name="stream">Поток с описанием тагерта.</param>
		/// <returns>Целевая платформа.</returns>
		private static DeviceTarget Load(Stream stream)
		{
			// A missing or unreadable image does not stop loading, because GetImage returns null
			// in those cases.
			var description = DeviceDescription.LoadDescription(stream);
			var image = GetImage(description.Image);

			return new DeviceTarget(description, image);
		}

		/// <summary>
		/// Выдает картинку устройства. Как встроенную, так и не встроенную в программу. </summary>
		/// <param name="imageFileName">Имя файла изображения устройства.</param>
		/// <returns>Изображение или null, если файла не существует, либо выдает ошибку.</returns>
		private static Image GetImage(string imageFileName)
		{
			try
			{
				// Image names are resolved relative to the executable's folder, not relative to
				// the Targets folder.
				var path = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), imageFileName);
				// A missing file gives null; an ArgumentException, from an invalid path or from
				// data that is not a valid image, is traced and also turned into null.
				return File.Exists(path) ? new Bitmap(path) : null;
			}
			catch (ArgumentException e)
			{
				Trace.WriteLine(e.Message);
				return null;
			}
		}

		private readonly IUtilitiesPacketRepository _utilsPacketRepository;
		private readonly DeviceDescriptionFileRepository _deviceDescriptionFileRepository;
		/// <summary>
		/// Packet targets keyed by the description's Dev; filled on the first call to
		/// LoadAllFromPacketsFolder and never cleared.
		/// </summary>
		private readonly Dictionary<string, IDeviceTarget> _deviceTargets = new Dictionary<string, IDeviceTarget> {};

		/// <summary>
		///     Инициализирует новый экземпляр класса.
		/// </summary>
		/// <param name="utilsPacketRepository">Репозиторий пакетов с утилитами.</param>
		public LoadTargetsService(IUtilitiesPacketRepository utilsPacketRepository)
		{
			_utilsPacketRepository = utilsPacketRepository;
			_deviceDescriptionFileRepository = new DeviceDescriptionFileRepository();
		}

		/// <summary>
		/// Выдает список устройств. </summary>
		public IEnumerable<IDeviceTarget> LoadAll() => LoadEmbeddedTargets()
			.Concat(LoadAllFromTargetsFolder())
			.Concat(LoadAllFromPacketsFolder());
	}
}

namespace ProgramRelayFBD.ApplicationLayer
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Xml.Serialization;
	using Microsoft.Win32;
	using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;

	internal sealed class LoadDeviceVersionMapService
	{
		///<summary>
		/// Получение меппинга прошивок из корневой директории приложения
		///</summary>
		public IEnumerable<VersionSchema> Load()
		{
			// рабочие прошивки разработчика прошивок для разных версий загрузчика
			// для которых не надо просить файла устройства
			var devVersions = new List<VersionSchema>();
			// A relative path, resolved against the current directory, is tried first; the file
			// next to the executable is the fallback.
			var pathToMapFile = System.IO.Path.Combine(@"..\..\..\", "Input", "JALMENEX Logic", "mapVersion.xml");
			if(!File.Exists(pathToMapFile))
			{
				pathToMapFile = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "mapVersion.xml");
			}
			try
			{
				using(Stream pStream = new FileStream(pathToMapFile, FileMode.Open, FileAccess.Read))
				{
					devVersions.AddRange((List<VersionSchema>)new XmlSerializer(typeof(List<VersionSchema>)).Deserialize(pStream));
				}
			}
			catch(FileNotFoundException)
			{
				// Ветка специально оставлена пустой
			}
			// File entries come first, registry entries are appended after them, and duplicates
			// are not removed.
			var key = Registry.CurrentUser.OpenSubKey(@"Software\JALMENEX\JALMENEX Logic\Firmwares");
			if(key is not null)
			{
				// Загружаем меп из реестра
				devVersions.AddRange(key.GetSubKeyNames()
					.Select(item =>
					{
						var versionSubKey = key.OpenSubKey(item);
						// Subkeys without a Version value are skipped; the subkey name is used as
						// the first VersionSchema argument.
						if(versionSubKey?.GetValue("Version") is null)
							return null;
						return new VersionSchema(item, versionSubKey.GetValue("Version").ToString());
					})
					.Where(item => item is not null));
			}
			return devVersions;
		}
	}
}

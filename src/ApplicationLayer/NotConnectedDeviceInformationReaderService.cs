/*
 * Serves as the device information reader when no device is connected: shows a not-connected
 * image, reports one resource string as the information, disables export and throws on
 * ExportToProject.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer
{
	/// <summary>
	/// Сообщает о том, что устройство не найдено.
	/// </summary>
	internal sealed class NotConnectedDeviceInformationReaderService : IReadDeviceInformationService
	{
		public bool IsExportEnabled => false;

		public Image Image => Resources.DeviceNotConnected;

		public void ExportToProject()
		{
			throw new NotSupportedException();
		}

		public Task<IEnumerable<string>> GetDeviceInformation()
		{
			return Task.FromResult((IEnumerable<string>)new[] { Resources.String446 });
		}
	}
}

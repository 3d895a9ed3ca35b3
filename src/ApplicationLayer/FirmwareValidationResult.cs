/*
 * Carries the outcome of a firmware check: whether it passed, the firmware version found, a prompt
 * message and the loader device version found.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
	using System;
	using Owen.ProgrammableRelay;

	public sealed class FirmwareValidationResult
	{
		private readonly ushort _actualLoaderDeviceVersion;

		public bool IsValid { get; }

		public Version ActualFirmwareVersion { get; }

		public string PromptMessage { get; }

		public FirmwareValidationResult(bool isValid, Version actualFirmwareVersion, string promptMessage, ushort actualLoaderDeviceVersion)
		{
			IsValid = isValid;
			ActualFirmwareVersion = actualFirmwareVersion;
			PromptMessage = promptMessage;
			_actualLoaderDeviceVersion = actualLoaderDeviceVersion;
		}

		internal DeviceDescription ChangeLoaderDeviceVersion(DeviceDescription deviceDescription)
		{
			// Returns the same description when the versions already match; otherwise it returns a
			// copy changed to the stored loader version.
			if(_actualLoaderDeviceVersion == deviceDescription.LoaderDeviceVersion)
				return deviceDescription;
			return deviceDescription.ChangeLoaderDeviceVersion(_actualLoaderDeviceVersion);
		}
	}
}

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;

/// <summary>
/// Исключение, сигнализирующее, что системный файл устройства не был найден
/// </summary>
public class DeviceSystemFileNotFoundException : Exception
{
	public DeviceSystemFileNotFoundException()
	{
	}

	public DeviceSystemFileNotFoundException(string message) : base(message)
	{
	}

	public DeviceSystemFileNotFoundException(string message, Exception inner) : base(message, inner)
	{
	}
}

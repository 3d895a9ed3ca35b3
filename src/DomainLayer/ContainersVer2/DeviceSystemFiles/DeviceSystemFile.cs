/*
 * Value object describing a device file by name, path, Modbus address and content bytes. The
 * constructor throws ArgumentNullException for a null, empty or whitespace name or path, and
 * copies the bytes into a new array.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSystemFiles;

/// <summary>
/// Файл устройства
/// </summary>
public class DeviceSystemFile : ValueObject<DeviceSystemFile>
{
	public string Name { get; }
	public string Path { get; }
	public ushort AddressByModbus { get; }
	public IReadOnlyCollection<byte> Data { get; }

	public DeviceSystemFile(string name, string path, ushort addressByModbus, IEnumerable<byte> data)
	{
		if (string.IsNullOrWhiteSpace(name))
		{
			throw new ArgumentNullException(nameof(name));
		}

		if (string.IsNullOrWhiteSpace(path))
		{
			throw new ArgumentNullException(nameof(path));
		}

		Name = name;
		Path = path;
		AddressByModbus = addressByModbus;
		Data = data.ToArray();
	}

	protected override IEnumerable<object?> GetEqualityAttributes()
	{
		// The equality attributes are the address, name and path, followed by each byte in order,
		// so two files are equal only if their contents match byte for byte.
		yield return AddressByModbus;
		yield return Name;
		yield return Path;
		foreach (var value in Data)
		{
			yield return value;
		}
	}

	public override string ToString()
	{
		// The byte content is left out of the text.
		return $@"{nameof(DeviceSystemFile)} [{nameof(Name)}={this.Name}, {nameof(Path)}={this.Path}, {nameof(AddressByModbus)}={this.AddressByModbus}]";
	}
}

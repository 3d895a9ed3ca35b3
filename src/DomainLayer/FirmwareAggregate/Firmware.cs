/*
 * Pairs firmware bytes with their version; equality compares only the version, so differing data
 * with equal versions counts as equal.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.FirmwareAggregate;

public sealed class Firmware : ValueObject<Firmware>
{
	public FirmwareVersion Version { get; }

	public byte[] Data { get; }

	public Firmware(FirmwareVersion version, byte[] data)
	{
		Version = version;
		Data = data;
	}

	protected override IEnumerable<object?> GetEqualityAttributes()
	{
		yield return Version;
	}
}

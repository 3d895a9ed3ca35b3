/*
 * Wraps a Version as a value object built from firmware version strings, comparing by the wrapped
 * version and offering a major/minor check.
 */
using System.Text.RegularExpressions;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.FirmwareAggregate;

public sealed class FirmwareVersion : ValueObject<FirmwareVersion>, IEquatable<Version>
{
	private readonly Version _version;

	internal FirmwareVersion(Version version)
	{
		_version = version;
	}

	internal static FirmwareVersion FromString(string version, bool throwIfBuildAsAsterisk = false)
	{
		if (string.IsNullOrEmpty(version))
		{
			throw new ArgumentNullException("version");
		}
		// Accepts an optional v prefix, major.minor, an optional build number or asterisk, then
		// any suffix; for example "v1.2.3-beta" gives groups "1.2" and ".3", yielding 1.2.3.
		GroupCollection groups = Regex.Match(version, "[Vv]?([0-9]+\\.[0-9]+)(\\.(?:[0-9]+|[*]))?[-+]?.*").Groups;
		if (groups.Count != 3 || string.IsNullOrEmpty(groups[1].Value))
		{
			throw new FormatException();
		}
		// A build given as asterisk, as in "1.2.*", either throws or is dropped, giving version
		// 1.2.
		if (!string.Equals(groups[2].Value, ".*"))
		{
			return new FirmwareVersion(new Version(groups[1].Value + groups[2].Value));
		}
		if (throwIfBuildAsAsterisk)
		{
			throw new FirmwareVersionContainsAsteriskException(Properties.Resources.FirmwareVersionContainsAsterisk);
		}
		return new FirmwareVersion(new Version(groups[1].Value));
	}

	public bool EqualsByMajorMinor(FirmwareVersion other)
	{
		return _version.Major == other._version.Major && _version.Minor == other._version.Minor;
	}

	/// <summary>
	/// Returns a clone so callers cannot alter the wrapped version.
	/// </summary>
	public Version ToVersion()
	{
		return (Version)_version.Clone();
	}

	protected override IEnumerable<object?> GetEqualityAttributes()
	{
		yield return _version;
	}

	public bool Equals(Version other)
	{
		return _version == other;
	}

	public override string ToString()
	{
		return _version.ToString();
	}
}

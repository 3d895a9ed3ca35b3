/*
 * Exception signalling that a firmware version string has an asterisk in place of a build number,
 * raised only when such versions are refused; offers the standard exception constructors.
 */
namespace ProgramRelayFBD.DomainLayer.FirmwareAggregate;

[Serializable]
public class FirmwareVersionContainsAsteriskException : Exception
{
	public FirmwareVersionContainsAsteriskException()
	{
	}

	public FirmwareVersionContainsAsteriskException(string message) : base(message)
	{
	}

	public FirmwareVersionContainsAsteriskException(string message, Exception inner) : base(message, inner)
	{
	}

	protected FirmwareVersionContainsAsteriskException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
	{
	}
}

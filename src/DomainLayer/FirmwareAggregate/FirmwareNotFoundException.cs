/*
 * Exception carrying a message for firmware that cannot be found, plus the constructor used for
 * runtime serialization.
 */
namespace ProgramRelayFBD.DomainLayer.FirmwareAggregate;

[Serializable]
public class FirmwareNotFoundException : Exception
{
	public FirmwareNotFoundException(string message) : base(message)
	{
	}

	protected FirmwareNotFoundException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
	{
	}
}

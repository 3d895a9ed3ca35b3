/*
 * Exception type with the standard constructors and a serialization constructor. It carries no
 * extra data, so the message text is all a handler receives.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;

public class AllRegistersAreBusyException : Exception
{
    public AllRegistersAreBusyException()
    {
    }

    public AllRegistersAreBusyException(string message) : base(message)
    {
    }

    public AllRegistersAreBusyException(string message, Exception inner) : base(message, inner)
    {
    }

    protected AllRegistersAreBusyException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
}

/*
 * Serializable exception type offering the standard message, inner-exception and serialization
 * constructors. It has no properties of its own, so only its type and message tell a handler what
 * went wrong.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;

[Serializable]
public class RemoteVariableLinkWithMoreOneInputOrOutputException : Exception
{
    public RemoteVariableLinkWithMoreOneInputOrOutputException()
    {
    }

    public RemoteVariableLinkWithMoreOneInputOrOutputException(string message) : base(message)
    {
    }

    public RemoteVariableLinkWithMoreOneInputOrOutputException(string message, Exception inner) : base(message, inner)
    {
    }

    protected RemoteVariableLinkWithMoreOneInputOrOutputException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
}

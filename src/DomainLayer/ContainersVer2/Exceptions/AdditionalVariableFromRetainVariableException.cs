/*
 * Serializable exception type with the three standard constructors plus the serialization
 * constructor. It adds no members of its own, so callers can tell it apart only by its type.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;

[Serializable]
public class AdditionalVariableFromRetainVariableException : Exception
{
    public AdditionalVariableFromRetainVariableException()
    {
    }

    public AdditionalVariableFromRetainVariableException(string message) : base(message)
    {
    }

    public AdditionalVariableFromRetainVariableException(string message, Exception inner) : base(message, inner)
    {
    }

    protected AdditionalVariableFromRetainVariableException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
}

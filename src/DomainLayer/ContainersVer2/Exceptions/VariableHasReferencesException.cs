/*
 * Exception type with parameterless, message, inner-exception and serialization constructors. It
 * keeps no data beyond Exception's own, so handlers learn details only from the message.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;

/// <summary>
/// Исключеие, сигнализирующее, что переменная имеет ссылки
/// </summary>
public class VariableHasReferencesException : Exception
{

    public VariableHasReferencesException()
    {
    }

    public VariableHasReferencesException(string message) : base(message)
    {
    }

    public VariableHasReferencesException(string message, Exception inner) : base(message, inner)
    {
    }

    protected VariableHasReferencesException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base (info, context)
    {
    }
}

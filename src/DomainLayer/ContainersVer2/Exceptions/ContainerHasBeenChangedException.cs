/*
 * Serializable exception type with the standard constructors, including one that wraps an inner
 * exception, and a serialization constructor. It holds no state beyond what Exception itself
 * keeps.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;

/// <summary>
///     Исключение, сигнализирующее, что контейнер был изменен
/// </summary>
[Serializable]
public class ContainerHasBeenChangedException : Exception
{
    public ContainerHasBeenChangedException()
    {
    }

    public ContainerHasBeenChangedException(string message) : base(message)
    {
    }

    public ContainerHasBeenChangedException(string message, Exception inner) : base(message, inner)
    {
    }

    protected ContainerHasBeenChangedException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
}

/*
 * Serializable exception type with the usual four constructors, serialization included, and no
 * extra members, so a catch block can tell it apart only by its type.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;

[Serializable]
public class RemoteVariableNotBelongTemporalStorageException : Exception
{
    public RemoteVariableNotBelongTemporalStorageException()
    {
    }

    public RemoteVariableNotBelongTemporalStorageException(string message) : base(message)
    {
    }

    public RemoteVariableNotBelongTemporalStorageException(string message, Exception inner) : base(message, inner)
    {
    }

    protected RemoteVariableNotBelongTemporalStorageException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
}

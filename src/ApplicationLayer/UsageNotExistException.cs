/*
 * Declares a serializable exception with the usual constructor set. The protected constructor
 * rebuilds an instance from serialization data through the base Exception constructor.
 */
namespace ProgramRelayFBD.ApplicationLayer;

using System;
using System.Runtime.Serialization;

[Serializable]
public class UsageNotExistException : Exception
{
    public UsageNotExistException() : base() { }
    public UsageNotExistException(string message) : base(message) { }
    public UsageNotExistException(string message, Exception inner) : base(message, inner) { }

    protected UsageNotExistException(
        SerializationInfo info,
        StreamingContext context) : base(info, context) { }
}

/*
 * Signals that data read back from the device carries a block number other than the one last
 * written. ReadDataFromCommandBlock throws it and TryReadDataFromCommandBlock retries on it; the
 * constructors follow the standard exception pattern, including the serialization one.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    [Serializable]
    public class CommandBlockNumberException : Exception
    {
        public CommandBlockNumberException()
        {
        }

        public CommandBlockNumberException(string message)
            : base(message)
        {
        }

        public CommandBlockNumberException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected CommandBlockNumberException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}

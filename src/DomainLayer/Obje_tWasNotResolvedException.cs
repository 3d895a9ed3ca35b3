/*
 * Serializable exception with the four usual constructors: empty, message, message with inner
 * exception, and the protected one the formatter calls when the exception is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer
{
    [Serializable]
    public class ObjeсtWasNotResolvedException : Exception
    {
        public ObjeсtWasNotResolvedException()
        {}

        public ObjeсtWasNotResolvedException(string message) : base (message)
        {}

        public ObjeсtWasNotResolvedException(string message, Exception inner) : base (message, inner)
        {}

        protected ObjeсtWasNotResolvedException(SerializationInfo info, StreamingContext context) : base (info, context)
        { }
    }
}

/*
 * Exception type with the four standard constructors: empty, message, message with an inner
 * exception, and the protected one used for deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.Compilers
{
    [Serializable]
    public class InternalDelayLineException : Exception
    {
        public InternalDelayLineException() { }

        public InternalDelayLineException(string message) : base(message) { }

        public InternalDelayLineException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// The serialization runtime calls this to rebuild the exception; it is needed because the
        /// class is marked Serializable.
        /// </summary>
        protected InternalDelayLineException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        { }
    }
}

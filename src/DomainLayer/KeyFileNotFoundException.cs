/*
 * An exception type with the usual message, inner-exception and serialization constructors; the
 * protected one rebuilds the exception from SerializationInfo.
 */
namespace ProgramRelayFBD.DomainLayer
{
    using System;

    [Serializable]
    public class KeyFileNotFoundException : Exception
    {
        public KeyFileNotFoundException() { }
        public KeyFileNotFoundException(string message) : base(message) { }
        public KeyFileNotFoundException(string message, Exception inner) : base(message, inner) { }
        protected KeyFileNotFoundException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}

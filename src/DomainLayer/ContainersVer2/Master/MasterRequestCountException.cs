/*
 * Serializable exception for master request count failures, with the usual message,
 * inner-exception and deserialization constructors and no fields of its own.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    [Serializable]
    public class MasterRequestCountException : Exception
    {
        public MasterRequestCountException()
        { }

        public MasterRequestCountException(string message)
            : base(message)
        { }

        public MasterRequestCountException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Called when a serialized instance is rebuilt; it only passes the data through to
        /// Exception.
        /// </summary>
        protected MasterRequestCountException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        { }
    }
}

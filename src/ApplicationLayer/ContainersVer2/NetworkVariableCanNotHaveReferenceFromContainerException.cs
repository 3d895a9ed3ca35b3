/*
 * Serializable exception with no extra state: callers pass the message and optionally an inner
 * exception.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    [Serializable]
    public class
        NetworkVariableCanNotHaveReferenceFromContainerException : Exception
    {
        public NetworkVariableCanNotHaveReferenceFromContainerException
            (string message)
            : base(message)
        {
        }

        public NetworkVariableCanNotHaveReferenceFromContainerException
            (string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor for the Serializable pattern; it lets the base Exception
        /// restore the message and inner exception from SerializationInfo.
        /// </summary>
        protected NetworkVariableCanNotHaveReferenceFromContainerException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}

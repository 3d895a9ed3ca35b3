/*
 * Serializable exception carrying only a message and an optional inner exception; the protected
 * constructor restores an instance from SerializationInfo during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    [Serializable]
    public class ModbusException : Exception
    {
        public ModbusException(string message)
            : base(message)
        {
        }

        public ModbusException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ModbusException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}

/*
 * Serializable exception for Modbus register range failures, with the usual message,
 * inner-exception and deserialization constructors and no extra data.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    [Serializable]
    public class ModbusRegisterOutOfRangeException : Exception
    {
        public ModbusRegisterOutOfRangeException()
        { }

        public ModbusRegisterOutOfRangeException(string message)
            : base(message)
        { }

        public ModbusRegisterOutOfRangeException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Called when a serialized instance is rebuilt; it only forwards to Exception.
        /// </summary>
        protected ModbusRegisterOutOfRangeException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        { }
    }
}

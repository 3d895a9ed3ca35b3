/*
 * Exception for a variable type that does not support the chosen Modbus function. It has the
 * standard four constructors, and the parameterless one takes its message from the resources.
 */
using System;
using System.Runtime.Serialization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    [Serializable]
    public class VariableTypeNotSupportedModbusFunctionException : Exception
    {
        /// <summary>
        /// The message comes from the localized resource string.
        /// </summary>
        public VariableTypeNotSupportedModbusFunctionException() : base(Resources.VariableTypeNotSupportModbusFunction)
        {
            
        }
        public VariableTypeNotSupportedModbusFunctionException(string message) : base(message)
        {
            
        }
        public VariableTypeNotSupportedModbusFunctionException(string message, Exception inner) : base(message, inner)
        {
            
        }
        /// <summary>
        /// Needed to rebuild the exception during deserialization, since the class is marked
        /// Serializable.
        /// </summary>
        protected VariableTypeNotSupportedModbusFunctionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }
    }
}

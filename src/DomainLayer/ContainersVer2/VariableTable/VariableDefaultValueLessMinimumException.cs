/*
 * Exception type for a variable default value below its minimum, with the standard message and
 * inner-exception constructors plus the serialization constructor used by serializable exceptions.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.VariableTable
{
    [Serializable]
    public class VariableDefaultValueLessMinimumException : Exception
    {
        public VariableDefaultValueLessMinimumException() { }
        public VariableDefaultValueLessMinimumException(string message) : base(message) { }
        public VariableDefaultValueLessMinimumException(string message, Exception inner) : base(message, inner) { }
        protected VariableDefaultValueLessMinimumException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
}

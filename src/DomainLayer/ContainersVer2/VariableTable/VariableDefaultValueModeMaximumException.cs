/*
 * Exception type named for a variable default value and a maximum, paired with the minimum one; it
 * has the standard message, inner-exception and serialization constructors.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.VariableTable
{
    [Serializable]
    public class VariableDefaultValueModeMaximumException : Exception
    {
        public VariableDefaultValueModeMaximumException() { }
        public VariableDefaultValueModeMaximumException(string message) : base(message) { }
        public VariableDefaultValueModeMaximumException(string message, Exception inner) : base(message, inner) { }
        protected VariableDefaultValueModeMaximumException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) { }
    }
}

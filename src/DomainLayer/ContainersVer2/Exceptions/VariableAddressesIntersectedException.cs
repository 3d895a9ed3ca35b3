/*
 * Serializable exception that can carry the Guids of the variables whose addresses intersect. Only
 * the constructor taking a message and a Guid array fills IntersectedVariableGuids, and it stores
 * that same array rather than a copy. Every other constructor leaves the property null.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение, сигнализирующее что адреса переменных перекрыли/перекрывают друг друга
    /// </summary>
    [Serializable]
    public class VariableAddressesIntersectedException : Exception
    {
        public Guid[] IntersectedVariableGuids { get; }

        public VariableAddressesIntersectedException()
        {
        }

        public VariableAddressesIntersectedException(string message, Guid[] intersectedVariableGuids) : base(message)
        {
            IntersectedVariableGuids = intersectedVariableGuids;
        }

        public VariableAddressesIntersectedException(string message, Exception inner) : base(message, inner)
        {
        }

        protected VariableAddressesIntersectedException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}

/*
 * Serializable exception whose two public constructors take the message from the resource string
 * ReferencesCountMoreOne, one of them also wrapping an inner exception. Callers cannot pass their
 * own text, so every throw site reports the same wording.
 */
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключеие, сигнализирующее что количество подключений более 1
    /// </summary>
    [Serializable]
    public class ReferencesCountMoreOneException : Exception
    {
        public ReferencesCountMoreOneException() : base(Resources.ReferencesCountMoreOne)
        {
        }

        public ReferencesCountMoreOneException(Exception inner) : base(Resources.ReferencesCountMoreOne, inner)
        {
        }

        protected ReferencesCountMoreOneException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}

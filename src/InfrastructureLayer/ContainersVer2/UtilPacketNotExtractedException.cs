using System;
using System.Runtime.Serialization;

using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// Пакет в папке BIN отсутствует
    /// </summary>
    [Serializable]
    public class UtilPacketNotExtractedException : Exception
    {
        /// <summary>
        /// Creates a new instance of the <see cref="UtilPacketNotExtractedException"/> class
        /// </summary>
        /// <param name="utilPacketFileName">Name of the package</param>
        public UtilPacketNotExtractedException(string utilPacketFileName)
            : base(string.Format(Resources.UtilPacketNotExtracted, utilPacketFileName))
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="UtilPacketNotExtractedException"/> class
        /// </summary>
        /// <param name="utilPacketFileName">Name of the package</param>
        /// <param name="inner">Inner exception</param>
        public UtilPacketNotExtractedException(string utilPacketFileName, Exception inner)
            : base(string.Format(Resources.UtilPacketNotExtracted, utilPacketFileName), inner)
        {
        }

        /// <inheritdoc />
        protected UtilPacketNotExtractedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

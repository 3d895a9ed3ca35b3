using System;
using System.Runtime.Serialization;

using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// Пакет не найден
    /// </summary>
    [Serializable]
    public class UtilPacketNotFoundException : Exception
    {
        /// <summary>
        /// Creates a new instance of the <see cref="UtilPacketNotFoundException"/> class
        /// </summary>
        /// <param name="utilPacketFileName">Name of the package</param>
        public UtilPacketNotFoundException(string utilPacketFileName)
            : base(string.Format(Resources.UtilPacketNotFound, utilPacketFileName))
        {
        }

        /// <inheritdoc />
        protected UtilPacketNotFoundException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }
    }
}

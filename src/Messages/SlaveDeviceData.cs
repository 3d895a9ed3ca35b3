/*
 * Immutable snapshot of a slave device's settings: line type, Modbus framing and address, serial
 * or IP details, retry and timeout values, register and byte order flags, and its variables' ids.
 * UpdateSlaveDeviceCommand carries it to replace a device's settings.
 */
using System;
using System.Net;

namespace ProgramRelayFbd.Messages
{
    /// <summary>
    /// A slave device that the master polls, with the line settings and the identifiers of its variables.
    /// </summary>
    public sealed class SlaveDeviceData
    {
        public Guid UniqueId { get; }

        public string Name { get; }

        public InterfaceType InterfaceType { get; }

        public ModbusProtocol Protocol { get; }

        public int Address { get; }

        public string InterfaceName { get; }

        public int AttemptCount { get; }

        public int ResponseTimeout { get; }

        /// <summary>
        /// Stored together with the serial settings whatever InterfaceType is; nothing here checks
        /// one against the other.
        /// </summary>
        public IPAddress IpAddress { get; }

        public uint Port { get; }

        public string Comment { get; }

        public bool IsElderRegisterForward { get; }

        public bool IsElderByteForward { get; }

        /// <summary>
        /// Holds only the variables' ids; the array is kept by reference, so later changes by its
        /// owner show through.
        /// </summary>
        public Guid[] Variables { get; }

        public SlaveDeviceData(Guid uniqueId, string name, InterfaceType interfaceType, ModbusProtocol protocol, int address, string interfaceName,
            int attemptCount, int responseTimeout, IPAddress ipAddress, uint port, string comment, bool isElderRegisterForward,
            bool isElderByteForward, Guid[] variables)
        {
            UniqueId = uniqueId;
            Name = name;
            InterfaceType = interfaceType;
            Protocol = protocol;
            Address = address;
            InterfaceName = interfaceName;
            AttemptCount = attemptCount;
            ResponseTimeout = responseTimeout;
            IpAddress = ipAddress;
            Port = port;
            Comment = comment;
            IsElderRegisterForward = isElderRegisterForward;
            IsElderByteForward = isElderByteForward;
            Variables = variables;
        }
    }
}

/*
 * Immutable copy of a remote slave device's settings and variables, used to save and restore
 * RemoteSlaveDeviceModel. The model creates one in CreateSnapshot and reads it back in its
 * snapshot constructor. The variable snapshots are stored as an array so the copy stays fixed
 * after creation.
 */
#nullable enable
using System;
using System.Linq;
using System.Net;
using System.Collections.Generic;
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    public sealed class RemoteSlaveDeviceSnapshot
    {
        public Guid UniqueId { get; }

        public string Name { get; }
        
        public string InterfaceName { get; }

        public uint Address { get; }

        public string Comment { get; }

        public int AttemptCount { get; }

        public ModbusProtocol Protocol { get; }
        
        public bool IsElderRegForward { get; }

        public bool IsElderByteForward { get; }

        public int ResponseTimeout { get; }

        public RemoteVariableSnapshot[] VariableSnapshots { get; }

        public IPAddress IpAddress { get; }

        public uint Port { get; }

        public InterfaceType InterfaceType { get; }

        /// <summary>
        /// Parameter order differs from property order, for example isElderRegForward before
        /// isElderByteForward and ipAddress after variableSnapshots, so callers must match by
        /// position carefully.
        /// </summary>
        public RemoteSlaveDeviceSnapshot(Guid uniqueId, string name, string interfaceName, uint address, string comment, int attemptCount,
            ModbusProtocol protocol, bool isElderRegForward, bool isElderByteForward, int responseTimeout, IEnumerable<RemoteVariableSnapshot> variableSnapshots, IPAddress ipAddress, uint port, InterfaceType interfaceType)
        {
            UniqueId = uniqueId;
            Name = name;
            InterfaceName = interfaceName;
            Address = address;
            Comment = comment;
            AttemptCount = attemptCount;
            Protocol = protocol;
            IsElderRegForward = isElderRegForward;
            IsElderByteForward = isElderByteForward;
            ResponseTimeout = responseTimeout;
            IpAddress = ipAddress;
            Port = port;
            InterfaceType = interfaceType;
            // ToArray forces the lazy Select passed from CreateSnapshot once, fixing the variable
            // list at this moment.
            VariableSnapshots = variableSnapshots.ToArray();
        }
    }
}
#nullable restore

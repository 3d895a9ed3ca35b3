/*
 * Read-only transfer snapshot of a remote slave device's settings and the ids of its variables.
 * FromModel builds it from a RemoteSlaveDeviceModel, and the device component's add and update
 * operations copy its settings onto a model.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using System;
using System.Linq;
using System.Net;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master
{
    public sealed class SlaveDeviceData
    {
        public Guid UniqueId { get; }
        public string Name { get; }
        public InterfaceType InterfaceType { get; }
        public string InterfaceName { get; }
        public uint Address { get; }
        public string Comment { get; }
        public int AttemptCount { get; }
        public ModbusProtocol Protocol { get; }
        public IPAddress IpAddress { get; }
        public uint Port { get; }
        public bool IsElderByteForward { get; }
        public bool IsElderRegisterForward { get; }
        public int ResponseTimeout { get; }
       
        /// <summary>
        /// Holds only the ids of the device's variables, not the variables themselves.
        /// </summary>
        public Guid[] Variables { get; }

        internal SlaveDeviceData(Guid uniqueId, string name, InterfaceType interfaceType, string interfaceName, uint address,
            string comment, int attemptCount, ModbusProtocol protocol, IPAddress ipAddress, uint port,
            bool isElderByteForward, bool isElderRegisterForward, int responseTimeout, Guid[] variables)
        {
            UniqueId = uniqueId;
            Name = name;
            InterfaceType = interfaceType;
            InterfaceName = interfaceName;
            Address = address;
            Comment = comment;
            AttemptCount = attemptCount;
            Protocol = protocol;
            IpAddress = ipAddress;
            Port = port;
            IsElderByteForward = isElderByteForward;
            IsElderRegisterForward = isElderRegisterForward;
            ResponseTimeout = responseTimeout;
            Variables = variables;
        }

        internal static SlaveDeviceData FromModel(RemoteSlaveDeviceModel model)
        {
            // Every device variable is cast to RemoteVariableModel, so a variable of any other
            // type makes the conversion throw InvalidCastException. The ids are copied into a new
            // array in the order GetDeviceVariables returns them.
            return new SlaveDeviceData(model.UniqueId, model.Name, model.InterfaceType, model.InterfaceName, model.Address,
                model.Comment, model.AttemptCount, model.Protocol, model.IpAddress, model.Port,
                model.IsElderByteForward, model.IsElderRegForward, model.ResponseTimeout,
                model.GetDeviceVariables().Cast<RemoteVariableModel>().Select(item => item.UniqueId).ToArray());
        }
    }
}

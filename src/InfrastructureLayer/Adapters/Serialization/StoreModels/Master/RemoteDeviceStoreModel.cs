/*
 * Stores a remote slave device's settings for the project file: identity, interface, Modbus
 * protocol options, timeout, address and port, and the device's variable list. From copies a
 * RemoteSlaveDeviceSnapshot into primitive fields, with enums as integers and the IP address as
 * raw bytes. CreateDeviceSnapshot rebuilds the snapshot and turns each stored variable back into a
 * RemoteVariableSnapshot. Its discriminator, 5, belongs to the BaseProjectSettingStoreModel
 * family.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;
using System.Linq;
using System.Net;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Master
{
    public class RemoteDeviceStoreModel : BaseProjectSettingStoreModel
    {
        public Guid UniqueId { get; init; }
        public string Name { get; init; }
        public string InterfaceName { get; init; }
        public int InterfaceType { get; init; }
        public uint Address { get; init; }
        public string Comment { get; init; }
        public int AttemptCount { get; init; }
        public int Protocol { get; init; }
        public bool IsElderRegForward { get; init; }
        public bool IsElderByteForward { get; init; }
        public int ResponseTimeout { get; init; }
        public RemoteVariableStoreModel[] VariableModels { get; init; }
        /// <summary>
        /// GetAddressBytes gives 4 bytes for IPv4 and 16 for IPv6. new IPAddress(byte[]) accepts
        /// only those lengths and throws ArgumentException for any other, including an empty array.
        /// </summary>
        public byte[] IpAddress { get; init; }
        public uint Port { get; init; }
        public override int Discriminator => 5;
        internal static RemoteDeviceStoreModel From(RemoteSlaveDeviceSnapshot snapshot) => new()
        {
            UniqueId = snapshot.UniqueId,
            Comment = snapshot.Comment,
            Address = snapshot.Address,
            AttemptCount = snapshot.AttemptCount,
            InterfaceName = snapshot.InterfaceName,
            IsElderByteForward = snapshot.IsElderByteForward,
            IsElderRegForward = snapshot.IsElderRegForward,
            Name = snapshot.Name,
            Protocol = (int)snapshot.Protocol,
            ResponseTimeout = snapshot.ResponseTimeout,
            VariableModels = snapshot.VariableSnapshots.Select(RemoteVariableStoreModel.From).ToArray(),
            IpAddress = snapshot.IpAddress.GetAddressBytes(),
            Port = snapshot.Port,
            InterfaceType = (int)snapshot.InterfaceType
        };

        /// <summary>
        /// Arguments are passed by position, so their order must follow the snapshot constructor,
        /// not the order the fields are declared in. Protocol and InterfaceType are restored with
        /// Enum.ToObject, which does not reject undefined numbers.
        /// </summary>
        public RemoteSlaveDeviceSnapshot CreateDeviceSnapshot() => new(UniqueId, Name, InterfaceName, Address, Comment, AttemptCount, (ModbusProtocol)Enum.ToObject(typeof(ModbusProtocol), Protocol), IsElderRegForward, IsElderByteForward, ResponseTimeout, VariableModels.Select(item => item.CreateVariableSnapshot()), new IPAddress(IpAddress), Port, (InterfaceType)Enum.ToObject(typeof(InterfaceType), InterfaceType));
    }
}

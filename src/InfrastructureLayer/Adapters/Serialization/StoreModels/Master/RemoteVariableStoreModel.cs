/*
 * Stores one remote device variable with its owner device id, its read and write functions, data
 * type, register range, bit, polling period and linked ids, and rebuilds the
 * RemoteVariableSnapshot from them. The function codes and data type are kept as integers.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Master
{
    public class RemoteVariableStoreModel
    {
        public Guid UniqueId { get; init; }
        public Guid OwnerDeviceUId { get; init; }
        public int ReadFunction { get; init; }
        public int WriteFunction { get; init; }
        public int DataType { get; init; }
        public string Name { get; init; }
        public Guid VariableAsCommandUId { get; init; }
        public bool ByChanging { get; init; }
        public uint Register { get; init; }
        public int RegisterCount { get; init; }
        public int Period { get; init; }
        public Guid VariableId { get; init; }

        public uint Bit { get; init; }

        public string Comment { get; init; }

        /// <summary>
        /// The enum properties are cast to int here and turned back into enums with Enum.ToObject
        /// in CreateVariableSnapshot.
        /// </summary>
        internal static RemoteVariableStoreModel From(RemoteVariableSnapshot snapshot) => new()
        {
            UniqueId = snapshot.UniqueId,
            OwnerDeviceUId = snapshot.OwnerDeviceUId,
            Register = snapshot.Register,
            RegisterCount = snapshot.RegisterCount,
            Comment = snapshot.Comment,
            VariableId = snapshot.VariableId,
            ByChanging = snapshot.ByChanging,
            Period = snapshot.Period,
            Bit = snapshot.Bit,
            DataType = (int)snapshot.DataType,
            Name = snapshot.Name,
            ReadFunction = (int)snapshot.ReadFunction,
            WriteFunction = (int)snapshot.WriteFunction,
            VariableAsCommandUId = snapshot.VariableAsCommandUId,
        };

        /// <summary>
        /// Arguments are positional. After RegisterCount the constructor takes Bit, then Period,
        /// then VariableId, which differs from the declaration order, so keep this order when you
        /// edit. Undefined enum integers are not rejected.
        /// </summary>
        public RemoteVariableSnapshot CreateVariableSnapshot() => new(UniqueId, OwnerDeviceUId, (Rs485ReadFunction)Enum.ToObject(typeof(Rs485ReadFunction), ReadFunction), (Rs485WriteFunction)Enum.ToObject(typeof(Rs485WriteFunction), WriteFunction), (VariableType)Enum.ToObject(typeof(VariableType), DataType), Name, VariableAsCommandUId, ByChanging, Register, RegisterCount, Bit, Period, VariableId, Comment);
    }
}

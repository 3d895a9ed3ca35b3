/*
 * Flat, immutable copy of a remote variable's state, produced by
 * RemoteVariableModel.CreateSnapshot and read back by its snapshot constructor. The owning device
 * is kept only as its id, OwnerDeviceUId. The model's Type is stored here as DataType.
 */
#nullable enable
using System;
using Owen.ProgrammableRelay;
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    public sealed class RemoteVariableSnapshot
    {
        public Guid UniqueId { get; }
        /// <summary>
        /// An empty Guid here means no owner; the model's snapshot constructor then raises no
        /// device-discovery event.
        /// </summary>
        public Guid OwnerDeviceUId { get; }
        public Rs485ReadFunction ReadFunction { get; }
        public Rs485WriteFunction WriteFunction { get; }
        public VariableType DataType { get; }
        public string Name { get; }
        public Guid VariableAsCommandUId { get; }
        public bool ByChanging { get; }
        public uint Register { get; }
        public int RegisterCount { get; }
        public int Period { get; }
        public Guid VariableId { get; }
        public uint Bit { get; }
        public string Comment { get; }

        /// <summary>
        /// Arguments are positional and several share types, for example register and bit (uint) or
        /// registerCount and period (int), so a swapped order compiles without error.
        /// </summary>
        public RemoteVariableSnapshot(Guid uniqueId, Guid ownerDeviceUId, Rs485ReadFunction readFunction, Rs485WriteFunction writeFunction, VariableType dataType, string name, Guid variableAsCommandUId, bool byChanging, uint register, int registerCount, uint bit, int period, Guid variableId, string comment)
        {
            UniqueId = uniqueId;
            OwnerDeviceUId = ownerDeviceUId;
            ReadFunction = readFunction;
            WriteFunction = writeFunction;
            DataType = dataType;
            Name = name;
            VariableAsCommandUId = variableAsCommandUId;
            ByChanging = byChanging;
            RegisterCount = registerCount;
            Period = period;
            VariableId = variableId;
            Comment = comment;
            Bit = bit;
            Register = register;
        }
    }
}
#nullable restore

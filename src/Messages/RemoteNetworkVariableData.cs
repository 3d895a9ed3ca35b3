/*
 * Immutable record of one slave-device variable the master polls: name, type, Modbus register,
 * bit, function and polling settings, all set once by the constructor with no validation.
 */
using System;

namespace ProgramRelayFbd.Messages
{
    /// <summary>
    /// A variable of a slave device that the master polls: its Modbus address, function and polling settings.
    /// </summary>
    public sealed class RemoteNetworkVariableData
    {
        public Guid UniqueId { get; }

        public string NameVariable { get; }

        public VariableType Type { get; }

        /// <summary>
        /// Register and Bit are unsigned here, while NetworkVariableData uses int for its own.
        /// </summary>
        public uint Register { get; }

        public uint Bit { get; }

        public string Comment { get; }

        public ModbusFunction Function { get; }

        public int Period { get; }

        /// <summary>
        /// With Register, gives the span of registers the variable occupies, the span on which
        /// RemoteVariablesIntersectedEvent reports overlaps.
        /// </summary>
        public int RegisterCount { get; }

        public Guid VariableAsCommand { get; }

        public bool ByChanging { get; }

        public RemoteNetworkVariableData(Guid uniqueId, string nameVariable, VariableType type, uint register, uint bit, string comment,
            ModbusFunction function, int period, int registerCount, Guid variableAsCommand, bool byChanging)
        {
            UniqueId = uniqueId;
            NameVariable = nameVariable;
            Type = type;
            Register = register;
            Bit = bit;
            Comment = comment;
            Function = function;
            Period = period;
            RegisterCount = registerCount;
            VariableAsCommand = variableAsCommand;
            ByChanging = byChanging;
        }
    }
}

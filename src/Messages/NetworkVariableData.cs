using System;

namespace ProgramRelayFbd.Messages
{
    /// <summary>
    /// A network variable of the device itself, at its Modbus register and bit.
    /// </summary>
    public sealed class NetworkVariableData
    {
        public Guid UniqueId { get; }

        public string NameVariable { get; }

        public VariableType Type { get; }

        public int Register { get; }

        public int Bit { get; }

        public string Comment { get; }

        public NetworkVariableData(Guid uniqueId, string nameVariable, VariableType type, int register, int bit, string comment)
        {
            UniqueId = uniqueId;
            NameVariable = nameVariable;
            Type = type;
            Register = register;
            Bit = bit;
            Comment = comment;
        }
    }
}

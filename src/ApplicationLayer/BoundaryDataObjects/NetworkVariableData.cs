/*
 * Immutable holder for where a network variable sits in a register map: start register, bit,
 * number of registers and variable type. FromRs485Variable builds one from an RS-485 variable
 * description, taking the register count from its GetRegisterCount().
 */
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects
{
    public sealed class NetworkVariableData
    {
        public uint Register { get; }

        public int RegisterCount { get; }

        public VariableType VariableType { get; }

        public uint Bit { get; }

        public NetworkVariableData(uint register, uint bit, int registerCount, VariableType variableType)
        {
            Register = register;
            Bit = bit;
            RegisterCount = registerCount;
            VariableType = variableType;
        }

        public static NetworkVariableData FromRs485Variable(IRs485VariableInfo variableInfo) =>
            new NetworkVariableData(variableInfo.Register, variableInfo.Bit, variableInfo.GetRegisterCount(),
                variableInfo.Type);
    }
}

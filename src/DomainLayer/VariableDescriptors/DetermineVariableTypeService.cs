/*
 * Maps a network variable's type to the type used for it. Bit is rejected with a
 * CompilerException, BitMaskArray becomes BitFieldU2, and every other type passes through
 * unchanged.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors;

using Owen.ProgrammableRelay;

using ProgramRelayFBD.Properties;
using ProgramRelayFBD.DomainLayer;

using Resources = Properties.Resources;

internal sealed class DetermineVariableTypeService
{
    internal VariableType DetermineByNetworkVariable(NetworkVariableInfo variableInfo) =>
        DetermineByNetworkVariableType(variableInfo.TypeVariable);

    private static VariableType DetermineByNetworkVariableType(VariableType variableType) =>
        variableType switch
        {
            VariableType.Bit => throw new CompilerException(Resources.String645),
            VariableType.BitMaskArray => VariableType.BitFieldU2,
            _ => variableType
        };
}

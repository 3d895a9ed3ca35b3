/*
 * Converts a string into a value of the given VariableType, as Parse or as TryParse with an out
 * result.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

public interface IVariableTypeFormatter
{
    object Parse(string value, VariableType variableType);
    bool TryParse(string value, VariableType variableType, out object result);
}

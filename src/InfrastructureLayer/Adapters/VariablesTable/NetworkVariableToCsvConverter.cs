/*
 * Turns a network variable into one CSV row with four fields: name, user-facing type name,
 * register and comment. The fields are joined by _delimiter in the same order as the four Header
 * columns. Name and comment go through SanitizeForCsv, and the register is written unchanged.
 */
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;

using Properties;
using Helper;

/// <summary>
/// Конвертер сетевой переменной в CSV.
/// </summary>
internal sealed class NetworkVariableToCsvConverter : BaseVariableToCsvConverter, IVariablesToCsvConverter<NetworkVariableInfo>
{
    /// <inheritdoc/>
    public string Header => string.Join(_delimiter, Resources.String56,
                                                    Resources.String195,
                                                    Resources.String567,
                                                    Resources.String46);

    /// <inheritdoc/>
    public string ConvertTo(NetworkVariableInfo variable)
    {
        return string.Join(_delimiter,
            SanitizeForCsv(variable.NameVariable),
            TypeToUserName(variable.TypeVariable),
            variable.VariableModel.Register,
            SanitizeForCsv(variable.Comment));
    }
}

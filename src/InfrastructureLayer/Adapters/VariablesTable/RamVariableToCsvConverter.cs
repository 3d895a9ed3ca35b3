/*
 * Turns a RAM variable into one CSV row with six fields, in the same order as the six Header
 * columns: name, user type name, retain flag, default value, used-in-project flag and comment.
 * Both flags are rendered by BoolToUserString, the default value by its Value's ToString, and the
 * free-text fields are sanitized.
 */
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;

using Properties;
using DomainLayer.ContainersVer2;

/// <summary>
/// Конвертер переменной оперативной памяти в CSV.
/// </summary>
internal sealed class RamVariableToCsvConverter : BaseVariableToCsvConverter, IVariablesToCsvConverter<VariableInfo>
{
    /// <inheritdoc/>
    public string Header => string.Join(_delimiter, Resources.String56,
                                                    Resources.String195,
                                                    Resources.String346,
                                                    Resources.String260,
                                                    Resources.String544,
                                                    Resources.String46);

    /// <inheritdoc/>
    public string ConvertTo(VariableInfo variable)
    {
        // The field order here must stay aligned with Header so that each value sits under its own
        // column heading.
        return string.Join(_delimiter,
                           SanitizeForCsv(variable.NameVariable),
                           TypeToUserName(variable.TypeVariable),
                           BoolToUserString(variable.IsRetain),
                           variable.DefaultValue.Value.ToString(),
                           BoolToUserString(variable.IsUsedInProject),
                           SanitizeForCsv(variable.Comment));
    }
}

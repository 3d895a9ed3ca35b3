/*
 * Produces the variable-table CSV header and one row per network variable, combining the
 * variable's own fields with its mapping parameter loaded from the repository. Header and
 * ConvertTo emit the same thirteen base columns in the same order, so a column added to one must
 * also be added to the other. The header gains two enum columns when any parameter in the
 * repository uses enum mapping. A row gains them only when its own mapping is enum, so rows of
 * other mapping types end two cells earlier than such a header.
 */
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Owen.DeviceContainersVer2.ValueObjects;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable;

public sealed class NetworkVariableToCsvConverter : BaseVariableToCsvConverter, IVariablesToCsvConverter<NetworkVariableInfo>
{
    private readonly IMappingParameterRepository _mappingParameterRepository;

    public NetworkVariableToCsvConverter(IMappingParameterRepository mappingParameterRepository)
    {
        _mappingParameterRepository = mappingParameterRepository;
    }

    public string Header
    {
        get
        {
            var result = string.Join(_delimiter,
                                    Properties.Resources.String56,
                                    Properties.Resources.String195,
                                    Properties.Resources.String567,
                                    Properties.Resources.String260,
                                    Properties.Resources.String46,
                                    Properties.Resources.VariableTable_ParameterName,
                                    Properties.Resources.VariableTable_MinimumValue,
                                    Properties.Resources.VariableTable_MaximumValue,
                                    Properties.Resources.VariableTable_Visibility,
                                    Properties.Resources.VariableTable_MappingParameterPath,
                                    Properties.Resources.VariableTable_MappingType,
                                    Properties.Resources.VariableTable_EditableByNetwork,
                                    Properties.Resources.VariableTable_Archivable);

            // The repository is queried again each time Header is read.
            if (_mappingParameterRepository.LoadParametersWithEnumMappingType().Any() == true)
            {
                result = string.Join(_delimiter,
                                    result,
                                    Properties.Resources.ValueString,
                                    Properties.Resources.StringType);
            }

            return result;
        }
    }

    public string ConvertTo(NetworkVariableInfo variable)
    {
        // Every cell after the comment column comes from this mapping.
        var mapping = _mappingParameterRepository.LoadByVariableUniqueId(variable.UniqueId);

        // A missing minimum or maximum falls back to the bound for the mapping's data type. A
        // blank or whitespace path is shown as the logic container name, and the register and
        // default value are written without sanitizing.
        var result = string.Join(_delimiter,
                                SanitizeForCsv(variable.NameVariable),
                                TypeToUserName(variable.TypeVariable),
                                variable.VariableModel.Register,
                                variable.DefaultValue.ToString(),
                                SanitizeForCsv(variable.Comment),
                                SanitizeForCsv(mapping.Name),
                                mapping.MinValue?.ToString() ?? mapping.GetMinValueByDataType().ToString(),
                                mapping.MaxValue?.ToString() ?? mapping.GetMaxValueByDataType().ToString(),
                                mapping.IsVisible ? Properties.Resources.VariableTable_VisibleValue : Properties.Resources.VariableTable_InvisibleValue,
                                string.IsNullOrWhiteSpace(mapping.Path) ? Properties.Resources.LogicContainerName : SanitizeForCsv(mapping.Path),
                                MappingTypeToUserString(mapping.MappingType),
                                mapping.IsEditable ? Properties.Resources.VariableTable_EditableYesValue : Properties.Resources.VariableTable_EditableNoValue,
                                BoolToUserString(mapping.IsArchivable));

        if (mapping.MappingType == MappingTypeEnum.Enum)
        {
            // The enum lists use a separator other than the cell delimiter: ";" when the delimiter
            // is "," and "," otherwise, which keeps each list within one cell.
            string emumSeparator = (_delimiter == ",") ? ";" : ",";
            // For three enum values with delimiter ";", this appends "0, 1, 2" and the values
            // joined by ",". An empty enum list yields empty cells.
            result = string.Join(_delimiter, result, string.Join(emumSeparator + " ", Enumerable.Range(0, mapping.EnumValues.Count).Select(i => i.ToString())), string.Join(emumSeparator, mapping.EnumValues.ToArray()));
        }

        return result;
    }

    /// <summary>
    /// Gives display names for the four mapping types, and any other value throws
    /// NotSupportedException with the value's name.
    /// </summary>
    private static string MappingTypeToUserString(MappingTypeEnum type)
    {
        return type switch
        {
            MappingTypeEnum.Decimal => Properties.Resources.VariableTable_DecimalMappingType,
            MappingTypeEnum.Hexadecimal => Properties.Resources.VariableTable_HexMappingType,
            MappingTypeEnum.Binary => Properties.Resources.VariableTable_BinaryMappingType,
            MappingTypeEnum.Enum => Properties.Resources.VariableTable_EnumMappingType,
            _ => throw new System.NotSupportedException(type.ToString()),
        };
    }
}

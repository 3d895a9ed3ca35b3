/*
 * Display formats for variable values: decimal, hex, binary, enum and string. Every member except
 * String carries a MyDescription text key.
 */
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

public enum MappingType
{
    [MyDescription("VariableTable_DecimalMappingType")]
    Decimal,

    [MyDescription("VariableTable_HexMappingType")]
    Hex,

    [MyDescription("VariableTable_BinaryMappingType")]
    Binary,

    [MyDescription("VariableTable_EnumMappingType")]
    Enum,

    String
}

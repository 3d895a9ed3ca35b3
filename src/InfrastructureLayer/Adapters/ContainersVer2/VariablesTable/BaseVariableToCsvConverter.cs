/*
 * Shared helpers for CSV variable-table converters: sanitizing cell text and turning enum values
 * into localized resource strings. An enum value that is not listed throws instead of producing a
 * cell.
 */
using Owen.ProgrammableRelay;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable;

public abstract class BaseVariableToCsvConverter
{
    /// <summary>
    /// This is read from the current culture when each converter is constructed, so a later culture
    /// change does not affect that instance.
    /// </summary>
    protected readonly string _delimiter = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

    /// <summary>
    /// Keeps a value inside one cell by turning double quotes into single quotes, the delimiter and
    /// Environment.NewLine into spaces, and null into an empty string. With delimiter ";", a;"b"
    /// becomes a 'b'.
    /// </summary>
    protected string SanitizeForCsv(string value)
    {
        return value?.Replace("\"", "\'").Replace(_delimiter, " ").Replace(Environment.NewLine, " ") ?? string.Empty;
    }

    /// <summary>
    /// Only Boolean, DWORD and Float are covered; any other type throws NotImplementedException
    /// carrying the type name.
    /// </summary>
    protected string TypeToUserName(VariableType type)
    {
        return type switch
        {
            VariableType.Boolean => Owen.ProgrammableRelay.Properties.Resources.String3,
            VariableType.DWORD => Owen.ProgrammableRelay.Properties.Resources.String4,
            VariableType.Float => Owen.ProgrammableRelay.Properties.Resources.String5,
            _ => throw new NotImplementedException(type.ToString()),
        };
    }

    /// <summary>
    /// None maps to the same resource string as false does in BoolToUserString.
    /// </summary>
    protected string ModbusReadFunctionToUserName(Rs485ReadFunction func)
    {
        return func switch
        {
            Rs485ReadFunction.None => Owen.ProgrammableRelay.Properties.Resources.No,
            Rs485ReadFunction._0x01 => Owen.ProgrammableRelay.Properties.Resources.ReadFunc_OxO1,
            Rs485ReadFunction._0x02 => Owen.ProgrammableRelay.Properties.Resources.ReadFunc_OxO2,
            Rs485ReadFunction._0x03 => Owen.ProgrammableRelay.Properties.Resources.ReadFunc_OxO3,
            Rs485ReadFunction._0x04 => Owen.ProgrammableRelay.Properties.Resources.ReadFunc_OxO4,
            _ => throw new NotImplementedException(),
        };
    }

    /// <summary>
    /// Write function codes map the same way as the read ones, and unlisted codes throw
    /// NotImplementedException.
    /// </summary>
    protected string ModbusWriteFunctionToUserName(Rs485WriteFunction func)
    {
        return func switch
        {
            Rs485WriteFunction.None => Owen.ProgrammableRelay.Properties.Resources.No,
            Rs485WriteFunction._0x05 => Owen.ProgrammableRelay.Properties.Resources.Write_Func_OxO5,
            Rs485WriteFunction._0x06 => Owen.ProgrammableRelay.Properties.Resources.Write_Func_OxO6,
            Rs485WriteFunction._0x0F => Owen.ProgrammableRelay.Properties.Resources.Write_Func_OxOF,
            Rs485WriteFunction._0x10 => Owen.ProgrammableRelay.Properties.Resources.Write_Func_Ox1O,
            _ => throw new NotImplementedException(),
        };
    }

    protected string BoolToUserString(bool value)
    {
        return value ? Properties.Resources.String663 : Properties.Resources.No;
    }
}

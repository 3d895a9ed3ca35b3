/*
 * Converts one variable of type T to CSV text and supplies the matching header.
 */
namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

public interface IVariablesToCsvConverter<in T> where T : BaseVariableInfo
{
    string Header { get; }
    string ConvertTo(T variable);
}

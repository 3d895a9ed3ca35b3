/*
 * Turns remote network variables into CSV text. Header gives seven column titles, and ConvertTo
 * writes one row with the matching seven fields in the same order, joined by the delimiter
 * inherited from the base converter.
 */
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Helper;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable;
using ProgramRelayFBD.Properties;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable
{
    internal sealed class RemoteVariableToCsvConverter : BaseVariableToCsvConverter, IVariablesToCsvConverter<RemoteNetworkVariableInfo>
    {
        public string Header
        {
            get
            {
                return string.Join(_delimiter, Resources.String56,
                    Resources.String195, Resources.ReadFunction, Resources.WriteFunction,
                    Resources.String567, Resources.String568, Resources.String46);
            }
        }

        public string ConvertTo(RemoteNetworkVariableInfo variable)
        {
            // Only the name and comment go through SanitizeForCsv. The type and the Modbus read
            // and write functions are mapped to display names, and the register and bit are
            // written as their raw values.
            return string.Join(_delimiter, SanitizeForCsv(variable.NameVariable),
                TypeToUserName(variable.TypeVariable), ModbusReadFunctionToUserName(variable.VariableModel.ReadFunction),
                ModbusWriteFunctionToUserName(variable.VariableModel.WriteFunction),
                variable.VariableModel.Register, variable.VariableModel.Bit, SanitizeForCsv(variable.Comment));
        }
    }
}

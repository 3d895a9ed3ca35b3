/*
 * Refreshes a mapping parameter view model, either from a mapping type with minimum, maximum and
 * enum value pairs, or from minimum and maximum; bounds arrive as strings.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    public interface IRefreshMappingParameterViewModel
    {
        /// <summary>
        /// Пересчитывает по мапированному типу
        /// </summary>
        void RefreshByMappingType(MappingType mappingType, string minimum, string maximum, System.Collections.Generic.List<(ushort, string)> enumValues);
        void RefreshByEnumValues(string minimum, string maximum);
    }
}

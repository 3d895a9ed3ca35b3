/*
 * Limits the mapping type drop-down to the types the edited parameter supports, by reading
 * SupportedMappingTypes from the MappingParameterViewModel behind the grid context.
 */
using System;
using System.ComponentModel;

using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    /// <summary>
    /// Класс для конвертирования типа параметров.
    /// </summary>
    public sealed class MappingTypeEnumConverter : EnumTypeConverter
    {
        /// <summary>
        /// Запуск конвертера.
        /// </summary>
        public MappingTypeEnumConverter(Type type): base(type)
        {
            
        }

        /// <summary>
        /// Get standard value.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext? context)
        {
            // An instance of any other type throws InvalidOperationException.
            return new StandardValuesCollection((context.Instance as MappingParameterViewModel ?? throw new InvalidOperationException()).SupportedMappingTypes);
        }
    }
}

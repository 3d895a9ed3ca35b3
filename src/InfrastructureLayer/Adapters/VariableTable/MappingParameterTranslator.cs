/*
 * Converts mapping types in both directions between the application layer's MappingTypeEnum and
 * the view model's MappingType. Unsigned pairs with Decimal, SignHex with Hex and Bitmask with
 * Binary, while Enum and String keep their names; any other value throws NotSupportedException.
 */
using System;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using Owen.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    /// <summary>
    /// Класс MappingParameterTranslator
    /// </summary>
    internal sealed class MappingParameterTranslator
    {
        /// <summary>
        /// The view model reads the component's answer back through this method, so its pairs must
        /// stay the exact inverse of To.
        /// </summary>
        internal static MappingType From(MappingTypeEnum value)
        {
            return value switch
            {
                MappingTypeEnum.Unsigned => MappingType.Decimal, 
                MappingTypeEnum.SignHex => MappingType.Hex, 
                MappingTypeEnum.Bitmask => MappingType.Binary, 
                MappingTypeEnum.Enum => MappingType.Enum,
                MappingTypeEnum.String => MappingType.String,
                _ => throw new NotSupportedException(),
            };
        }

        internal static MappingTypeEnum To(MappingType value)
        {
            return value switch
            {
                MappingType.Decimal => MappingTypeEnum.Unsigned, 
                MappingType.Hex => MappingTypeEnum.SignHex, 
                MappingType.Binary => MappingTypeEnum.Bitmask, 
                MappingType.Enum => MappingTypeEnum.Enum,
                MappingType.String => MappingTypeEnum.String,
                _ => throw new NotSupportedException(),
            };
        }
    }
}

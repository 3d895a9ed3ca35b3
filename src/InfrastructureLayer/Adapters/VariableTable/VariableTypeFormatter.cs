/*
 * Turns text into a uint, ushort or float according to the variable type, using the standard
 * TypeDescriptor converters. Parse lets failures escape, while TryParse reports them as false with
 * a null result.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    /// <summary>
    /// Класс VariableTypeFormatter.
    /// </summary>
    internal sealed class VariableTypeFormatter : IVariableTypeFormatter
    {
        /// <summary>
        /// Float text has its commas replaced by dots and is read with the invariant culture, so
        /// "1,5" and "1.5" both give 1.5f. The integer types are read without a culture argument.
        /// </summary>
        public object Parse(string value, VariableType variableType) => variableType switch
        {
            VariableType.UInt32 => TypeDescriptor.GetConverter(typeof(uint)).ConvertFrom(value),
            VariableType.UInt16 => TypeDescriptor.GetConverter(typeof(ushort)).ConvertFrom(value),
            VariableType.Float => TypeDescriptor.GetConverter(typeof(float)).ConvertFrom(EmptyTypeDescriptorContext.Insance, CultureInfo.InvariantCulture, value.Replace(',', '.')),
            _ => throw new NotSupportedException()
        };

        public bool TryParse(string value, VariableType variableType, out object? result)
        {
            try
            {
                result = variableType switch
                {
                    VariableType.UInt32 => TypeDescriptor.GetConverter(typeof(uint)).ConvertFrom(value),
                    VariableType.UInt16 => TypeDescriptor.GetConverter(typeof(ushort)).ConvertFrom(value),
                    VariableType.Float => TypeDescriptor.GetConverter(typeof(float)).ConvertFrom(EmptyTypeDescriptorContext.Insance, CultureInfo.InvariantCulture, value.Replace(',', '.')),
                    _ => throw new NotSupportedException()
                };
                return true;
            }
            catch (Exception e) when (e.GetBaseException() is FormatException || e.GetBaseException() is OverflowException || e.GetBaseException() is NotSupportedException)
            {
                result = null;
                return false;
            }
        }
    }
}

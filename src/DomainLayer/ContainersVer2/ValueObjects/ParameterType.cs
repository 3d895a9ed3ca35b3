using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects
{
    public sealed class ParameterType : ValueObject<ParameterType>
    {
        #region Constants

        internal const string UnsignedTypeName = "UNSIGNED";
        internal const string SignedTypeName = "SIGNED";

        #endregion

        #region Properties

        public string TypeName { get; }
        public int Size { get; }

        /// <summary>The type the device stores the value in, with the parameter's mapping.</summary>
        public DataType ValueType { get; }

        /// <summary>The type the value is shown as: a pointer into the strings for ENUM, a date for DATETIME, else the stored type.</summary>
        public DataType DisplayType { get; }

        /// <summary>The smallest value the stored type holds; null for strings.</summary>
        public object MinValue { get; }

        /// <summary>The largest value the stored type holds (for ENUM, of as many bits as its size); null for strings.</summary>
        public object MaxValue { get; }

        /// <summary>The size as the container gives it: bytes, or bits for ENUM.</summary>
        public int TypeSize => Size;

        /// <summary>Whether the limits are worth showing: numbers are, enumerations, dates and strings are not.</summary>
        public bool DisplayMinMax => MinValue != null && DisplayType.Type == ValueType.Type;

        #endregion

        #region Constructor

        private ParameterType(string typeName, int size, MappingTypeEnum mappingType = default)
        {
            if (size < 0)
                throw new ArgumentOutOfRangeException("size");

            this.TypeName = typeName ?? throw new ArgumentNullException("typeName");
            this.Size = size;

            var valueType = ParameterTypeConverter.ConvertTo(typeName, size.ToString(CultureInfo.InvariantCulture));
            ValueType = new DataType(valueType, mappingType);
            DisplayType = typeName.ToUpperInvariant() switch
            {
                "ENUM" => new DataType(typeof(EnumValuePointer), mappingType),
                "DATETIME" => new DataType(typeof(DateTime), mappingType),
                _ => ValueType,
            };
            if (valueType != typeof(string))
            {
                MinValue = valueType.GetField(nameof(int.MinValue)).GetValue(null);
                MaxValue = DisplayType.Type == typeof(EnumValuePointer) && size < 32
                    ? Convert.ChangeType((1UL << size) - 1, valueType, CultureInfo.InvariantCulture)
                    : valueType.GetField(nameof(int.MaxValue)).GetValue(null);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The type a container's PROPERTY item gives (its TYPE and SIZE, the size decimal or 0x-prefixed) with the mapping
        /// its DESCRIPTOR names; a mapping that names no <see cref="MappingTypeEnum"/> member, such as an alignment code, is the default one.
        /// </summary>
        public static ParameterType Create(string typeName, string typeSize, string mappingMode)
        {
            var mapping = Enum.GetNames(typeof(MappingTypeEnum)).FirstOrDefault(item => string.Equals(item, mappingMode?.Trim(), StringComparison.OrdinalIgnoreCase));
            return new ParameterType(typeName?.ToUpperInvariant(), (typeSize ?? throw new ArgumentNullException(nameof(typeSize))).ParseWithHexRecognitionAsInt(),
                mapping == null ? MappingTypeEnum.Default : (MappingTypeEnum)Enum.Parse(typeof(MappingTypeEnum), mapping));
        }

        public static ParameterType FromVariableType(VariableType variableType, MappingTypeEnum mappingType = default)
        {
            return new ParameterType(ConvertVariableTypeName(variableType, mappingType), ConvertVariableTypeSize(variableType, mappingType));
        }



        /// <summary>
        /// Returns the size in bytes for a type name and a declared size; any unknown name or
        /// unmatched size throws NotSupportedException.
        /// </summary>
        public static int SizeOf(string typeName, int size)
        {
            switch (typeName)
            {
                // Only 1, 2 or 4 are accepted; for example, size 3 falls through and throws.
                case UnsignedTypeName:
                    if (size == 1)
                        return 1;
                    if (size == 2)
                        return 2;
                    if (size == 4)
                        return 4;
                    break;

                // For ENUM the size counts bits, rounded up to whole bytes: 8 gives 1, 16 gives 2,
                // 32 gives 4, and 33 or more throws.
                case "ENUM":
                    if (size < 9)
                        return 1;
                    if (size < 17)
                        return 2;
                    if (size < 33)
                        return 4;
                    break;

                case "DATETIME":
                    return 4;

                case SignedTypeName:
                    if (size == 1)
                        return 1;
                    if (size == 2)
                        return 2;
                    if (size == 4)
                        return 4;
                    break;

                case "FLOAT":
                    return 4;
            }
            throw new NotSupportedException();
        }

        #endregion

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return TypeName;
            yield return Size;
        }

        #region Operators

        /// <summary>
        /// A Word mapped as ЗаписьСмен is described as a 16-bit ENUM rather than a 2-byte unsigned
        /// value.
        /// </summary>
        private static string ConvertVariableTypeName(VariableType variableType, MappingTypeEnum mappingType)
        {
            switch (variableType)
            {
                case VariableType.Bit:
                    return "ENUM";

                case VariableType.Word:
                    if (mappingType == MappingTypeEnum.ЗаписьСмен)
                        return "ENUM";
                    return UnsignedTypeName;

                case VariableType.DWord:
                case VariableType.DateTimeVar:
                    return UnsignedTypeName;

                case VariableType.FloatVar:
                    return "FLOAT";

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// This size is in the same units SizeOf expects: bits for ENUM (Bit gives 1, ЗаписьСмен
        /// Word gives 16) and bytes otherwise.
        /// </summary>
        private static int ConvertVariableTypeSize(VariableType variableType, MappingTypeEnum mappingType)
        {
            switch (variableType)
            {
                case VariableType.Bit:
                    return 1;

                case VariableType.Word:
                    if (mappingType == MappingTypeEnum.ЗаписьСмен)
                        return 16;
                    return 2;

                case VariableType.DWord:
                case VariableType.DateTimeVar:
                case VariableType.FloatVar:
                    return 4;

                default:
                    throw new NotSupportedException();
            }
        }

        #endregion

        public override string ToString()
        {
            return $"{nameof(ParameterType)} [Name={TypeName}, Size={Size}]";
        }
    }
}

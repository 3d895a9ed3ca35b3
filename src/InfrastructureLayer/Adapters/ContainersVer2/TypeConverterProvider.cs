/*
 * Chooses a type converter for a device parameter from the short name of its data type, often
 * refined by the mapping type. Unsigned integers get hex, bit mask or plain converters. Signed
 * integers get one signed converter whatever the mapping type. Floats pick between two converters
 * depending on whether the mapping is Fraction, and strings depend on the code page or the
 * description mapping. Enumeration pointers use the enum strings, a strings line number and a
 * range. Any other type name, or a string with another mapping type, throws NotSupportedException.
 */
using ProgramRelayFBD.Annotations;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ExternalInterfaces.TypeConverters;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	/// <summary>
	/// Класс, предоставляющий конвертер для различных типов данных интегрированного устройства
	/// </summary>
	[UsedImplicitly]
	public class TypeConverterProvider : ITypeConverterProvider
	{
		/// <summary>
		/// Подобрать конвертер к строковому виду для числового типа данных на основе параметров, описанных в контейнере описания интегрированного устройства
		/// </summary>
		/// <param name="dataType">Тип и модификатор типа интегрированного устройства</param>
		/// <param name="descriptorSection">Свойства параметра из контейнера описания интегрированного устройства</param>
		/// <param name="parameterType">Допустимый диапазон параметра.</param>
		/// <param name="enumStrings">Возможные варианты перечислимого параметра</param>
		/// <param name="codePage">Кодовая страница для для строковых типов</param>
		/// <returns>Конвертер для данного типа данных и спецификатора типа</returns>
		/// <exception cref="NotSupportedException">Возвращается, когда связка типа данных и спецификатора не предусмотрена.</exception>
		public TypeConverter GetByParameterDataType(DataType dataType, DescriptorSection descriptorSection, ParameterType parameterType, IEnumerable<string> enumStrings, int codePage)
		{
			string? stringsLineNumber = descriptorSection.GetStringsLineNumber();
			// -1 is used when the descriptor section names no strings line; otherwise the text is
			// converted by ParseWithHexRecognitionAsInt.
			int arrayNum = stringsLineNumber == null
				? -1
				: stringsLineNumber.ParseWithHexRecognitionAsInt();
			MappingTypeEnum mappingType = dataType.MappingType;

			// The match uses the plain type name, so only these exact names are recognised.
			switch (dataType.Type.Name)
			{
				case "Single":
					{
						if (mappingType == MappingTypeEnum.Fraction)
						{
							return StringFloatConverter.Instance;
						}

						return FloatStringConverter.Instance;
					}
				// Hex takes priority over BitMask; any other mapping type falls through to a plain
				// unsigned converter in decimal form.
				case "UInt32":
					{
						if (mappingType == MappingTypeEnum.Hex)
						{
							return new UnsignedStringConverter(TypeDescriptor.GetConverter(typeof(uint))) { HexFormat = true };
						}

						if (mappingType == MappingTypeEnum.BitMask)
						{
							return new BitMaskStringConverter(TypeDescriptor.GetConverter(typeof(uint)));
						}

						return new UnsignedStringConverter(TypeDescriptor.GetConverter(typeof(uint)));
					}
				case "UInt16":
					{
						if (mappingType == MappingTypeEnum.Hex)
						{
							return new UnsignedStringConverter(TypeDescriptor.GetConverter(typeof(ushort))) { HexFormat = true };
						}

						if (mappingType == MappingTypeEnum.BitMask)
						{
							return new BitMaskStringConverter(TypeDescriptor.GetConverter(typeof(ushort)));
						}

						return new UnsignedStringConverter(TypeDescriptor.GetConverter(typeof(ushort)));
					}
				case "Byte":
					{
						if (mappingType == MappingTypeEnum.Hex)
						{
							return new UnsignedStringConverter(TypeDescriptor.GetConverter(typeof(byte))) { HexFormat = true };
						}

						if (mappingType == MappingTypeEnum.BitMask)
						{
							return new BitMaskStringConverter(TypeDescriptor.GetConverter(typeof(byte)));
						}

						return new UnsignedStringConverter(TypeDescriptor.GetConverter(typeof(byte)));
					}
				// Signed types ignore the mapping type, so Hex or BitMask still produce a plain
				// signed converter.
				case "Int32":
					{
						return new SignedStringConverter(TypeDescriptor.GetConverter(typeof(int)));
					}
				case "Int16":
					{
						return new SignedStringConverter(TypeDescriptor.GetConverter(typeof(short)));
					}
				case "SByte":
					{
						return new SignedStringConverter(TypeDescriptor.GetConverter(typeof(sbyte)));
					}
				case "DateTime":
					{
						return new DateTimeUIntConverter();
					}
				case "EnumValuePointer":
					{
						// The count passed is MaxValue + 1, so a MaxValue of 7 gives 8. The
						// minimum and maximum come from the descriptor section when it sets them
						// and from the parameter type otherwise.
						return new EnumTypeConverter(new EnumValueProvider(enumStrings), arrayNum,
							Convert.ToInt32(parameterType.MaxValue) + 1,
							Convert.ToInt32(descriptorSection.GetMinimumValue() ?? parameterType.MinValue),
							Convert.ToInt32(descriptorSection.GetMaximumValue() ?? parameterType.MaxValue));
					}
				case "String":
					{
						// Only String and Description mappings are accepted for text; any other
						// mapping type throws.
						if (mappingType == MappingTypeEnum.String)
						{
							return new StringCodePageConverter(codePage);
						}
						if (mappingType == MappingTypeEnum.Description)
						{
							return new StringValueConverter();
						}
						throw new NotSupportedException();
					}
				default:
					{
						throw new NotSupportedException();
					}
			}
		}
	}
}

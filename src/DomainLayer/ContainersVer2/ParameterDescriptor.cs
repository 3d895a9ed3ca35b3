using System;
using ProgramRelayFBD.Annotations;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.Services;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	/// <summary>
	/// Дескриптор параметра архива
	/// </summary>
	public sealed class ParameterDescriptor: Entity<int>
	{
		/// <summary>
		/// Секция описателя
		/// </summary>
		private readonly DescriptorSection _descriptorSection;

		/// <summary>
		/// Узел содержащий параметр из архива.
		/// </summary>
		public DescriptionItem Node { get; }

		public DescriptionItem PropertyNode { get; set; }

		public DescriptionItem DescriptorNode { get; }
		
		/// <summary>
		/// Each node must carry its exact tag ("NODE", "PROPERTY", "DESCRIPTOR"), matched
		/// case-sensitively. Otherwise the constructor throws. All edits below go through the
		/// descriptor section built from descriptorNode.
		/// </summary>
		public ParameterDescriptor(DescriptionItem node, DescriptionItem propertyNode, DescriptionItem descriptorNode)
		{
			if (!string.Equals( node.Tag, "NODE", StringComparison.InvariantCulture))
			{
				throw new ArgumentException(nameof(node));
			}

			if (!string.Equals(propertyNode.Tag, "PROPERTY", StringComparison.InvariantCulture))
			{
				throw new ArgumentException(nameof(propertyNode));
			}

			if (!string.Equals(descriptorNode.Tag, "DESCRIPTOR", StringComparison.InvariantCulture))
			{
				throw new ArgumentException(nameof(descriptorNode));
			}

			this.Node = node;
			this.PropertyNode = propertyNode;
			this.DescriptorNode = descriptorNode;

			_descriptorSection = new DescriptorSection(descriptorNode, null);
		}

		/// <summary>
		/// Установить минимальное и максимальное значение параметра. работает с полем "DecimalAlias|Minimum|Maximum|Value"
		/// Если параметры передаются как Null то они не устанавливаются и предыдущее значение остается в свойствах.
		/// </summary>
		/// <param name="minValue"></param>
		/// <param name="maxValue"></param>
		public void SetMinMaxValues([CanBeNull] object minValue, [CanBeNull] object maxValue)
		{
			if (minValue != null)
			{
				_descriptorSection.SetMinimumValue(minValue.ToString());
			}

			if (maxValue != null)
			{
				_descriptorSection.SetMaximumValue(maxValue.ToString());
			}
		}

		/// <summary>
		/// Устанавливает адрес параметра в пространстве Modbus.
		/// </summary>
		/// <param name="register">Адрес параметра в пространстве модбас</param>
		public void SetModbusRegister(int register)
		{
			if (register < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(register));
			}

			// Written as four-digit uppercase hex, for example 10 becomes "0x000A". Values above
			// 0xFFFF produce more digits.
			_descriptorSection.SetModbusRegister($"0x{register:X4}");
		}

		/// <summary>
		/// Устанавливает значение по умолчанию для списка. Текстовое значение.
		/// </summary>
		/// <param name="defaultValue">Значение по умолчанию списка. </param>
		public void SetDefaultValue(string defaultValue)
		{
			// Null keeps the existing default value.
			if (defaultValue == null)
			{
				return;
			}
			_descriptorSection.SetDefaultValue(defaultValue);
		}

		/// <summary>
		/// Возвращает кастомные атрибуты параметра из описателя
		/// </summary>
		public CustomAttributes GetCustomAttributes()
		{
			return _descriptorSection.GetCustomAttributes();
		}

		/// <summary>
		/// Устанавливает кастомные атрибуты для параметра.
		/// </summary>
		/// <param name="attributes">Аттрибуты для установки</param>
		public void SetCustomAttribute(CustomAttributes attributes)
		{
			// Attributes are OR-ed with the current ones, so this can add flags but never clear
			// them.
			var setAttributes = _descriptorSection.GetCustomAttributes().Or(attributes);
			_descriptorSection.SetCustomAttributes(setAttributes);
		}


		/// <summary>
		/// Устанавливает тип отображения питания входа значения из архива в текстовом списке.
		/// </summary>
		/// <param name="mappingType">Тип отображения</param>
		public void SetMappingType(MappingTypeEnum mappingType)
		{
			// These modes write nothing and leave the stored mapping unchanged.
			if (mappingType == MappingTypeEnum.None || mappingType == MappingTypeEnum.Default || mappingType == MappingTypeEnum.ItemsSource)
			{
				return;
			}

			string mappingString;
			switch (mappingType)
			{
				// Stored codes: Top=1, Right=2, Left=4. Any other value throws.
				case MappingTypeEnum.Top:
					mappingString = "1";
					break;
				case MappingTypeEnum.Right:
					mappingString = "2";
					break;
				case MappingTypeEnum.Left:
					mappingString = "4";
					break;
				default:
					throw new NotSupportedException(mappingType.ToString());
			}

			_descriptorSection.SetMappingMode(mappingString);
		}

		/// <summary>
		/// Устанавливает индекс текстовой строки для Enum параметра.
		/// </summary>
		/// <param name="stringIndex">Индекс строки</param>
		public void SetStringIndex(string stringIndex)
		{
			_descriptorSection.SetStringsLineNumber(stringIndex);
		}

		/// <summary>
		/// Entity identity comes from the descriptor's unique id, not from the node references.
		/// </summary>
		protected override int GetUniqueAttribute() => _descriptorSection.GetUniqueId();

		public override string ToString()
		{
			return $@"{nameof(ParameterDescriptor)} [UniqueId={GetUniqueAttribute()}]";
		}
	}

}

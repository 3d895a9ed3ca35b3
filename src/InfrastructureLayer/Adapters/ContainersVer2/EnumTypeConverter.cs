/*
 * Converts a numeric property to and from a fixed list of choices. The list holds either plain
 * numbers from minValue to maxValue or, when firstStringIndex is not negative, strings fetched
 * from an enum value provider. ConvertTo, ConvertFrom and GetValues each pick between these two
 * modes by the sign of firstStringIndex.
 */
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.ValueObjects;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	public class EnumTypeConverter : UInt32Converter
	{
		public EnumTypeConverter(IEnumValueProvider enumValueProvider, int firstStringIndex, int valuesCount, int minValue, int maxValue)
		{
			_enumValueProvider = enumValueProvider ?? throw new ArgumentNullException(nameof(enumValueProvider));
			_firstStringIndex = firstStringIndex;
			_valuesCount = valuesCount;
			_minValue = minValue;
			_maxValue = maxValue;
		}

		/// <summary>
		/// Non-string targets and values that are already strings go to UInt32Converter. Any other
		/// value is read as an int and, in enum mode, looked up by the pair (value,
		/// firstStringIndex).
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType != typeof(string) || value is string)
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}
			var intValue = Convert.ToInt32(value);
			if (_firstStringIndex >= 0)
			{
				return _enumValueProvider.GetString(new EnumValuePointer(intValue, _firstStringIndex));
			}
			return intValue.ToString(culture);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Exclusive standard values restrict input to the list from GetValues, so free text is not
		/// accepted as a choice.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		#region Overrides of UInt32Converter

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new TypeConverter.StandardValuesCollection(GetValues().ToList());
		}

		/// <summary>
		/// Numeric mode parses the text as uint and throws NotSupportedException when it fails.
		/// Enum mode searches valuesCount strings starting at firstStringIndex and returns the
		/// matching ValueIndex as uint. An unknown string throws InvalidOperationException.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (!(value is string stringValue))
			{
				throw new NotSupportedException();
			}

			if (_firstStringIndex < 0)
			{
				if (!uint.TryParse(stringValue, out var uintValue))
				{
					throw new NotSupportedException();
				}
				return uintValue;
			}

			var enumValuePointer = _enumValueProvider.GetEnumValuePointer(stringValue, _firstStringIndex, _valuesCount);
			if (enumValuePointer == EnumValuePointer.Empty)
			{
				throw new InvalidOperationException();
			}
			return Convert.ToUInt32(enumValuePointer.ValueIndex);
		}

		private readonly IEnumValueProvider _enumValueProvider;
		private readonly int _firstStringIndex;
		private readonly int _valuesCount;
		private readonly int _minValue;
		private readonly int _maxValue;

		/// <summary>
		/// Numeric mode lists maxValue - minValue + 1 numbers; for example, min 2 and max 5 give
		/// "2", "3", "4", "5". Enum mode asks the provider for the strings between the two
		/// pointers.
		/// </summary>
		private System.Collections.Generic.IEnumerable<object> GetValues()
		{
			return _firstStringIndex < 0
				? Enumerable.Range(_minValue, _maxValue - _minValue + 1).Select(item => item.ToString(CultureInfo.CurrentCulture))
				: _enumValueProvider.GetStringRange(new EnumValuePointer(_minValue, _firstStringIndex), new EnumValuePointer(_maxValue, _firstStringIndex));
		}

		#endregion Overrides of UInt32Converter
	}
}

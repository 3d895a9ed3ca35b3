/*
 * View model for one value the user forces onto a debugged variable. FromVariable picks the
 * generic subclass and its range by variable type. The Value setter validates through the Long and
 * Float validation attributes, which call ContainsValue to parse the text and check its range.
 * GetDebugValue turns the text into the bytes of a DebugValue.
 */
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    /// <summary>
    /// Описание фиксированной переменной.
    /// </summary>
    public abstract class FbValueViewModel : MVP.BaseViewModelWithDataAnnotation
    {
        /// <summary>
        /// Text forms of a Bool value; Items lists them, and ValueFromString compares against
        /// FalseValue.
        /// </summary>
        internal const string TrueValue = "1";
        internal const string FalseValue = "0";

        private string _value;

        public bool IsDataCorrect =>
            string.IsNullOrEmpty(Error);

        public VariableType ValueType { get; private set; }

        [LongValueValidation]
        [FloatValueValidation]
        public string Value
        {
            // A null stored value reads as an empty string.
            get { return _value ?? string.Empty; }
            set
            {
                // Validation runs on the incoming text before it is stored and the change is
                // raised.
                Validate(value, nameof(Value));
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public bool Fixed { get; set; }

        public IList<string> Items { get; }

        protected FbValueViewModel(string value, VariableType valueType) : base(serviceProvider: null)
        {
            _value = value;
            ValueType = valueType;
            Items = valueType is VariableType.Bool
                ? new[] { FalseValue, TrueValue }
                : null;
        }

        public abstract void ContainsValue(string value);

        public DebugValue GetDebugValue(int stackCellIndex, VariableType variableType)
        {
            // Bytes are produced for the variableType argument, not the ValueType property.
            return new DebugValue(ValueFromString(Value, variableType), stackCellIndex, Fixed);
        }

        /// <summary>
        /// Создает экземпляр модели для представления и управления состоянием переменных.
        /// </summary>
        /// <param name="newValue">Значения.</param>
        /// <param name="valueType">Тип значений.</param>
        /// <param name="element">Элемент схемы(передний элемент от принимаемых значений), у которого будут принудительно задаваться значения.</param>
        public static FbValueViewModel FromVariable(string newValue, VariableType valueType, Element element)
        {
            // Bool uses a uint range of 0..1. Int uses a uint range, so negative text fails:
            // 0..65535 when the element is an ElementNetWriting, otherwise the full uint range.
            // Float uses the full float range. Any other type throws NotSupportedException.
            switch (valueType)
            {
                case VariableType.Bool:
                    return new FbValueViewModel<uint>(newValue, valueType)
                    {
                        ValueRange = new ValueRange<uint>(minValue: 0, maxValue: 1)
                    };
                case VariableType.Int:
                    return new FbValueViewModel<uint>(newValue, valueType)
                    {
                        ValueRange = element is ElementNetWriting elementNetWriting
                            ? new ValueRange<uint>(0, ushort.MaxValue)
                            : new ValueRange<uint>(uint.MinValue, uint.MaxValue)
                    };
                case VariableType.Float:
                    return new FbValueViewModel<float>(newValue, valueType)
                    {
                        ValueRange = new ValueRange<float>(float.MinValue, float.MaxValue)
                    };
                default:
                    throw new NotSupportedException();
            }
        }

        private static byte[] ValueFromString(string value, VariableType variableType)
        {
            if (variableType == VariableType.Bool)
            {
                // Only the exact text "0" gives a zero byte; any other text, such as "true" or
                // "2", gives 1.
                return string.Equals(value, FbValueViewModel.FalseValue)
                    ? new byte[1]
                    : new byte[1] { 1 };
            }

            return VariableValueConverter.Instance.ConvertFrom(value, variableType);
        }
    }

    public sealed class FbValueViewModel<TValue> : FbValueViewModel
    {
        /// <summary>
        /// Must be set before ContainsValue is called; FromVariable always sets it.
        /// </summary>
        public ValueRange<TValue> ValueRange { get; set; }

        public FbValueViewModel(string value, VariableType valueType) : base(value, valueType) { }

        /// <summary>
        /// Parses with the current culture and throws rather than returning a flag. For example,
        /// "70000" on a net-writing Int parses as a uint but is outside 0..65535, and "-1" fails to
        /// convert to uint. Both cases end in an OverflowException whose message states the allowed
        /// range.
        /// </summary>
        public override void ContainsValue(string value)
        {
            try
            {
                var convertedValue = Convert.ChangeType(value, typeof(TValue), CultureInfo.CurrentCulture);
                if (ValueRange.Contains((TValue)convertedValue) == false)
                {
                    throw new OverflowException();
                }
            }
            catch (Exception e) when (e is FormatException or OverflowException)
            {
                throw new OverflowException(string.Format(Properties.Resources.ValueRangeString, ValueRange.MinValue, ValueRange.MaxValue));
            }
        }
    }
}

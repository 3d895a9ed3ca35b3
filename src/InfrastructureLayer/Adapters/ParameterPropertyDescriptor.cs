/*
 * Exposes one device parameter to a property grid as a string property. A read passes the model's
 * stored value through the value converter. A write first converts the input with the display
 * converter and validates it: string parameters are checked for length, all others against the
 * min/max range. A failure shows a message box; a success stores the converted string, raises a
 * value-changed event, and keeps the new value only if the handler reports a pin type change.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ExternalInterfaces;
using Owen.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public class ParameterPropertyDescriptor : PropertyDescriptor
{
    private readonly IParameterModel _parameterModel;
    private readonly TypeConverter _valueTypeConverter;
    private readonly ParameterType _parameterType;
    private readonly object _minValue;
    private readonly object _maxValue;
    private readonly TypeConverter _displayTypeConverter;
    private readonly IShowingMessage _showingMessage;
    private readonly ParameterValueChangedHandler _valueChangedHandler;

    /// <summary>
    /// The model must be non-null because its Name is read for the base constructor. A null
    /// valueTypeConverter throws ArgumentNullException. A null display converter turns every
    /// validation of a non-enum input into a failure message, because the resulting exception is
    /// caught in ValidateValue.
    /// </summary>
    public ParameterPropertyDescriptor(
        IParameterModel model, Attribute[] attributes, TypeConverter displayTypeConverter, TypeConverter valueTypeConverter, ParameterType parameterType,
        object minValue, object maxValue, IShowingMessage showingMessage, ParameterValueChangedHandler valueChangedHandler)
        : base(model.Name, attributes)
    {
        _parameterModel = model;
        _valueTypeConverter = valueTypeConverter ?? throw new ArgumentNullException(nameof(valueTypeConverter));
        _parameterType = parameterType;
        _minValue = minValue;
        _maxValue = maxValue;
        _showingMessage = showingMessage;
        _valueChangedHandler = valueChangedHandler;
        _displayTypeConverter = displayTypeConverter;
    }

    public override bool CanResetValue(object component) => throw new NotSupportedException();

    public override object GetValue(object component)
    {
        // The grid receives whatever object the value converter's ConvertFrom produces, not the
        // raw stored value.
        return _valueTypeConverter.ConvertFrom(_parameterModel.ParameterValue);
    }

    public override void ResetValue(object component) => throw new NotSupportedException();

    public override void SetValue(object component, object value)
    {
        var result = ValidateValue(value);
        if (!result.IsSuccessful)
        {
            _showingMessage.ShowMessage(result.Message, MessageBoxButtons.OK, OwenSystemImages.Exclamation, null, null);
            return;
        }

        // ValidateValue builds every result as ValidationResultWithCorrectValue, so this cast
        // holds. A null conversion result throws rather than storing null.
        var convertedValue = _valueTypeConverter.ConvertTo(((ValidationResultWithCorrectValue)result).CorrectValue, typeof(string)) ?? throw new InvalidOperationException();
        // The new value is written before Handle so the handler sees it in the model. If the
        // handler leaves IsPinTypeChanged false, the previous value is put back, so a write
        // persists only when the handler marks a pin type change.
        var oldValue = _parameterModel.ParameterValue;
        _parameterModel.ParameterValue = convertedValue;
        var args = new ParameterValueChangedEvent(convertedValue, _parameterModel.ParameterId);
        _valueChangedHandler.Handle(args);
        if (!args.IsPinTypeChanged)
        {
            _parameterModel.ParameterValue = oldValue;
        }
    }

    public override bool ShouldSerializeValue(object component) => false;

    public override Type ComponentType => _parameterModel.GetType();

    /// <summary>
    /// Read-only comes only from the attributes passed to the constructor.
    /// </summary>
    public override bool IsReadOnly => Attributes.Matches(ReadOnlyAttribute.Yes);

    public override Type PropertyType => typeof(string);

    /// <summary>
    /// Enum-pointer parameters use the display converter; all others get the base converter for the
    /// string property type.
    /// </summary>
    public override TypeConverter Converter => _parameterType.DisplayType.Type == typeof(EnumValuePointer)
        ? _displayTypeConverter : base.Converter;

    private ValidationResult ValidateValue(object o)
    {
        try
        {
            // An enum-pointer input that is already a uint is used as is. Any other input goes
            // through the display converter, and a null result throws; the catch below turns that
            // throw into a failure result.
            var actualValue = _parameterType.DisplayType.Type == typeof(EnumValuePointer) && o is uint ?
                o : _displayTypeConverter.ConvertFrom(o) ?? throw new InvalidOperationException();

            if (_parameterType.ValueType.Type == typeof(string))
            {
                // Example: a TypeSize of 16 gives a limit of 15, so a 16-character entry fails
                // while 15 characters pass.
                var maximumCountSymbols = _parameterType.TypeSize - 1;// минус null
                if (actualValue.ToString().Length > maximumCountSymbols)
                {
                    return new ValidationResultWithCorrectValue(false, actualValue, $"Количество символов не должно быть больше {maximumCountSymbols}");
                }
            }
            else if (Comparer.Default.Compare(actualValue, _minValue) < 0 || Comparer.Default.Compare(actualValue, _maxValue) > 0)
            {
                return new ValidationResultWithCorrectValue(false, actualValue, $"Значение параметра должно быть в диапазоне от {_minValue} до {_maxValue}.");
            }

            // On success the converted value, not the raw input, travels back as CorrectValue for
            // SetValue to store.
            return new ValidationResultWithCorrectValue(true, actualValue, null);
        }
        catch (Exception e)
        {
            // GetBaseException unwraps exceptions that converters wrap. Null, index and overflow
            // errors are reported as out of range, and format errors show their own text. Anything
            // else shows the outer exception's message. Every failure here carries the raw input.
            var result = e.GetBaseException() switch
            {
                ArgumentNullException or IndexOutOfRangeException or OverflowException => new ValidationResultWithCorrectValue(
                        false,
                        o,
                        $"Значение параметра должно быть в диапазоне от {_minValue} до {_maxValue}."),
                FormatException f => new ValidationResultWithCorrectValue(
                        false,
                        o,
                        f.Message),
                _ => new ValidationResultWithCorrectValue(
                        false,
                        o,
                        e.Message),
            };
            return result;
        }
    }
}

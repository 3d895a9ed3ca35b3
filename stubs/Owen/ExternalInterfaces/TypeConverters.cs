// Stand-in for the maker's property-grid converters (Owen.ExternalInterfaces): value holders, yes/no and enum display names.
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace Owen.ExternalInterfaces
{
    /// <summary>
    /// Shows a value holder (an object with Value, MinValue, MaxValue and SetValue, such as the elements' value
    /// properties) as its value, and takes a typed text into a copy of the holder through its SetValue, which checks the range.
    /// </summary>
    public class ValueTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) =>
            sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) =>
            destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string text))
            {
                return base.ConvertFrom(context, culture, value);
            }
            var shown = context?.PropertyDescriptor?.GetValue(context.Instance)
                ?? throw new NotSupportedException("The value holder to set is unknown.");
            // A copy takes the value, so that the grid sees a new value and hands it to the property's setter.
            var holder = shown is ICloneable cloneable ? cloneable.Clone() : shown;
            var setValue = holder.GetType().GetMethod("SetValue", BindingFlags.Instance | BindingFlags.Public, null, new[] { typeof(object) }, null)
                ?? throw new NotSupportedException($"'{holder.GetType().Name}' has no SetValue method.");
            bool accepted;
            try
            {
                accepted = !(setValue.Invoke(holder, new object[] { text.Trim() }) is false);
            }
            catch (TargetInvocationException exception)
            {
                throw exception.InnerException ?? exception;
            }
            if (!accepted)
            {
                var min = Read(holder, "MinValue");
                var max = Read(holder, "MaxValue");
                // A holder without a range (a clock's time) names none.
                throw new ArgumentOutOfRangeException(nameof(value), text,
                    min == null && max == null ? string.Empty : string.Format(Properties.Resources.RangeError, min, max));
            }
            return holder;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return destinationType == typeof(string)
                ? value?.ToString() ?? string.Empty
                : base.ConvertTo(context, culture, value, destinationType);
        }

        private static object Read(object holder, string property) =>
            holder.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public)?.GetValue(holder, null);
    }

    /// <summary>Shows true and false as "Yes" and "No", and reads both those and "true"/"false".</summary>
    public class BooleanTypeConverter : BooleanConverter
    {
        public const string Yes = "Yes";
        public const string No = "No";

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                if (string.Equals(text.Trim(), Yes, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
                if (string.Equals(text.Trim(), No, StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return destinationType == typeof(string) && value is bool flag
                ? (flag ? Yes : No)
                : base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Shows the values of an enum by their display names: the text of their description attribute
    /// (<see cref="MyDescriptionAttribute"/> included), else their display name attribute, else their name.
    /// </summary>
    public class EnumTypeConverter : EnumConverter
    {
        public EnumTypeConverter(Type type) : base(type)
        {
        }

        /// <summary>The display name of one value of an enum.</summary>
        public static string GetDisplayName(Enum value)
        {
            // A value under several names is shown by the first one declared: Enum.ToString may give any of them, an alias too.
            var field = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(item => value.Equals(item.GetValue(null)));
            if (field == null)
            {
                return value.ToString();
            }
            var description = field.GetCustomAttribute<DescriptionAttribute>();
            if (description != null)
            {
                return description.Description;
            }
            return field.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? field.Name;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                foreach (Enum item in Enum.GetValues(EnumType))
                {
                    if (string.Equals(GetDisplayName(item), text, StringComparison.CurrentCulture))
                    {
                        return item;
                    }
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && EnumType.IsInstanceOfType(value))
            {
                return GetDisplayName((Enum)value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

namespace Owen.ExternalInterfaces.TypeConverters
{
    /// <summary>Offers the values of an enum that are not hidden by [Browsable(false)], by their display names.</summary>
    public class EnumTypeStandartValuesConverter : EnumTypeConverter
    {
        public EnumTypeStandartValuesConverter(Type type) : base(type)
        {
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(EnumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => field.GetCustomAttribute<BrowsableAttribute>()?.Browsable != false)
                .Select(field => field.GetValue(null)).ToArray());
        }
    }

    /// <summary>Converts between text and a number through the converter of its type, which is given.</summary>
    public abstract class NumberStringConverter : TypeConverter
    {
        protected NumberStringConverter(TypeConverter numberConverter)
        {
            NumberConverter = numberConverter;
        }

        protected TypeConverter NumberConverter { get; }

        /// <summary>The type of the number, read from the numbers the converter gives.</summary>
        protected Type NumberType => NumberConverter.ConvertFromInvariantString("0").GetType();

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => true;

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => true;

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value is string text
                ? Parse(text.Trim())
                : Convert.ChangeType(value, NumberType, CultureInfo.InvariantCulture);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return value == null ? string.Empty : Format(Convert.ChangeType(value, NumberType, CultureInfo.InvariantCulture));
            }
            return Convert.ChangeType(value is string text ? Parse(text) : value, destinationType, CultureInfo.InvariantCulture);
        }

        protected abstract object Parse(string text);

        protected abstract string Format(object number);
    }

    /// <summary>Unsigned numbers, in decimal or, with <see cref="HexFormat"/>, as 0x-prefixed hexadecimal; both forms are read.</summary>
    public class UnsignedStringConverter : NumberStringConverter
    {
        public UnsignedStringConverter(TypeConverter numberConverter) : base(numberConverter)
        {
        }

        public bool HexFormat { get; set; }

        protected override object Parse(string text)
        {
            var value = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? ulong.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : ulong.Parse(text, NumberStyles.None, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, NumberType, CultureInfo.InvariantCulture);
        }

        protected override string Format(object number) =>
            HexFormat ? "0x" + Convert.ToUInt64(number).ToString("X", CultureInfo.InvariantCulture) : Convert.ToString(number, CultureInfo.InvariantCulture);
    }

    /// <summary>Signed numbers in decimal.</summary>
    public class SignedStringConverter : NumberStringConverter
    {
        public SignedStringConverter(TypeConverter numberConverter) : base(numberConverter)
        {
        }

        protected override object Parse(string text) => NumberConverter.ConvertFromInvariantString(text);

        protected override string Format(object number) => Convert.ToString(number, CultureInfo.InvariantCulture);
    }

    /// <summary>Unsigned numbers as bit masks: one binary digit a bit, the highest first, as many as the type has bits.</summary>
    public class BitMaskStringConverter : NumberStringConverter
    {
        public BitMaskStringConverter(TypeConverter numberConverter) : base(numberConverter)
        {
        }

        protected override object Parse(string text) =>
            Convert.ChangeType(Convert.ToUInt64(text.Replace(" ", string.Empty), 2), NumberType, CultureInfo.InvariantCulture);

        protected override string Format(object number) =>
            Convert.ToString((long)Convert.ToUInt64(number), 2).PadLeft(System.Runtime.InteropServices.Marshal.SizeOf(NumberType) * 8, '0');
    }

    /// <summary>Floating-point numbers in their shortest form, the exponent where needed; a comma is read as the decimal point.</summary>
    public class FloatStringConverter : TypeConverter
    {
        public static readonly FloatStringConverter Instance = new("R");

        private readonly string _format;

        protected FloatStringConverter(string format)
        {
            _format = format;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => true;

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => true;

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
            value is string text
                ? float.Parse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture)
                : Convert.ToSingle(value, CultureInfo.InvariantCulture);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var number = value is string text ? (float)ConvertFrom(context, culture, text) : Convert.ToSingle(value ?? 0f, CultureInfo.InvariantCulture);
            return destinationType == typeof(string)
                ? number.ToString(_format, CultureInfo.InvariantCulture)
                : Convert.ChangeType(number, destinationType, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Floating-point numbers as fractions: fixed-point digits, never an exponent.</summary>
    public class StringFloatConverter : FloatStringConverter
    {
        public new static readonly StringFloatConverter Instance = new();

        private StringFloatConverter() : base("0.0#######")
        {
        }
    }

    /// <summary>A date and time kept as the seconds since 1 January 1970 (UTC) in an unsigned number, shown as a date.</summary>
    public class DateTimeUIntConverter : TypeConverter
    {
        private static readonly DateTime Epoch = new(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => true;

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => true;

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
            value switch
            {
                string text => checked((uint)(DateTime.Parse(text, culture ?? CultureInfo.CurrentCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal) - Epoch).TotalSeconds),
                DateTime date => checked((uint)(date.ToUniversalTime() - Epoch).TotalSeconds),
                _ => Convert.ToUInt32(value, CultureInfo.InvariantCulture),
            };

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var date = Epoch.AddSeconds(value is string text ? (uint)ConvertFrom(context, culture, text) : Convert.ToUInt32(value ?? 0u, CultureInfo.InvariantCulture));
            if (destinationType == typeof(string)) return date.ToString(culture ?? CultureInfo.CurrentCulture);
            return destinationType == typeof(DateTime) ? date : Convert.ChangeType((date - Epoch).TotalSeconds, destinationType, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A text parameter the device keeps in its code page: text with characters the code page lacks is refused.</summary>
    public class StringCodePageConverter : StringConverter
    {
        private readonly Encoding _encoding;

        public StringCodePageConverter(int codePage)
        {
            _encoding = Encoding.GetEncoding(codePage, EncoderFallback.ExceptionFallback, DecoderFallback.ReplacementFallback);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                _encoding.GetBytes(text);
                return text;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    /// <summary>A description shown as it is written.</summary>
    public class StringValueConverter : StringConverter
    {
    }

    /// <summary>A device address on a bus: a whole number from 1 to 255.</summary>
    public class RangeByteAddressValidatationConverter : Int32Converter
    {
        public const int MinAddress = 1;
        public const int MaxAddress = 255;

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var address = (int)base.ConvertFrom(context, culture, value);
            if (address < MinAddress || address > MaxAddress)
            {
                throw new ArgumentOutOfRangeException(nameof(value), address,
                    string.Format(Properties.Resources.RangeError, MinAddress, MaxAddress));
            }
            return address;
        }
    }

    /// <summary>An IPv4 address in dotted form; other text is refused.</summary>
    public class IPConverter : StringConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                text = text.Trim();
                if (text.Split('.').Length != 4 || !System.Net.IPAddress.TryParse(text, out var address)
                    || address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    throw new FormatException($"'{text}' is not an IP address.");
                }
                return address.ToString();
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}

// Stand-in for the maker's framework: conversion of register contents to values and back (Owen.MxProtocolCommon.DataConverters, Owen.ProgrammableRelay.Modbus).
using System.Text;

namespace Owen.MxProtocolCommon.DataConverters
{
    /// <summary>Turns the bytes of a run of registers into a value, and a value into bytes.</summary>
    public interface IModbusValueConverter<TValue>
    {
        TValue Convert(byte[] data);

        byte[] ConvertBack(TValue value);
    }

    /// <summary>A string of at most the given number of bytes, ended by the first zero.</summary>
    public class StringConverter : IModbusValueConverter<string>
    {
        private readonly int _length;
        private readonly Encoding _encoding;

        public StringConverter(int length)
            : this(length, Encoding.ASCII)
        {
        }

        protected StringConverter(int length, Encoding encoding)
        {
            _length = length;
            _encoding = encoding;
        }

        public string Convert(byte[] data)
        {
            var bytes = data.Take(_length).TakeWhile(item => item != 0).ToArray();
            return _encoding.GetString(bytes).Trim();
        }

        public byte[] ConvertBack(string value)
        {
            var bytes = new byte[_length];
            var text = _encoding.GetBytes(value ?? string.Empty);
            Array.Copy(text, bytes, Math.Min(text.Length, bytes.Length));
            return bytes;
        }
    }

    /// <summary>A string in the device's code page.</summary>
    public class StringCodePageConverter : StringConverter
    {
        public StringCodePageConverter(int codePage)
            : base(256, Encoding.GetEncoding(codePage))
        {
        }
    }
}

namespace Owen.ProgrammableRelay.Modbus
{
    using Owen.MxProtocolCommon.DataConverters;

    /// <summary>Registers hold their words high byte first, the first register the high word.</summary>
    internal static class RegisterOrder
    {
        public static byte[] ToLittleEndian(byte[] data, int length)
        {
            var bytes = new byte[8];
            var source = data.Take(length).ToArray();
            for (var i = 0; i < source.Length; i++) bytes[i] = source[source.Length - 1 - i];
            return bytes;
        }

        public static byte[] FromLittleEndian(byte[] bytes, int length) => bytes.Take(length).Reverse().ToArray();
    }

    public class UnsignedConverter : IModbusValueConverter<object>
    {
        private readonly int _length;

        public UnsignedConverter(int length)
        {
            _length = length;
        }

        public object Convert(byte[] data)
        {
            var value = BitConverter.ToUInt64(RegisterOrder.ToLittleEndian(data, _length), 0);
            return _length switch { 1 => (object)(byte)value, 2 => (ushort)value, <= 4 => (uint)value, _ => value };
        }

        public byte[] ConvertBack(object value) => RegisterOrder.FromLittleEndian(BitConverter.GetBytes(System.Convert.ToUInt64(value)), _length);
    }

    public class SignedConverter : IModbusValueConverter<object>
    {
        private readonly int _length;

        public SignedConverter(int length)
        {
            _length = length;
        }

        public object Convert(byte[] data)
        {
            var bytes = RegisterOrder.ToLittleEndian(data, _length);
            return _length switch
            {
                1 => (object)(sbyte)bytes[0],
                2 => BitConverter.ToInt16(bytes, 0),
                <= 4 => BitConverter.ToInt32(bytes, 0),
                _ => BitConverter.ToInt64(bytes, 0),
            };
        }

        public byte[] ConvertBack(object value) => RegisterOrder.FromLittleEndian(BitConverter.GetBytes(System.Convert.ToInt64(value)), _length);
    }

    public class FloatConverter : IModbusValueConverter<object>
    {
        private readonly int _length;

        public FloatConverter(int length)
        {
            _length = length;
        }

        public object Convert(byte[] data)
        {
            var bytes = RegisterOrder.ToLittleEndian(data, _length);
            return _length >= 8 ? BitConverter.ToDouble(bytes, 0) : (object)BitConverter.ToSingle(bytes, 0);
        }

        public byte[] ConvertBack(object value) =>
            RegisterOrder.FromLittleEndian(_length >= 8 ? BitConverter.GetBytes(System.Convert.ToDouble(value)) : BitConverter.GetBytes(System.Convert.ToSingle(value)), _length);
    }
}

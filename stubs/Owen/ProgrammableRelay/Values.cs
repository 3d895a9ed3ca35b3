// Stand-in for the maker's framework: conversion of variable values and the program's working folders (Owen.ProgrammableRelay, Owen.ProgrammableRelay.ContainersVer2).
using System.Globalization;
using System.IO;

namespace Owen.ProgrammableRelay
{
    /// <summary>Converts values of variables to the bytes the device holds, and to the values of their types.</summary>
    public sealed class VariableValueConverter
    {
        public static readonly VariableValueConverter Instance = new();

        private VariableValueConverter()
        {
        }

        /// <summary>The value as a value of the type: bool for bits, float for reals, ushort for the two-byte unsigned integer, int or uint for the other numbers.</summary>
        public object ConvertTo(object value, VariableType type)
        {
            if (value is byte[] bytes) value = FromBytes(bytes, type);
            if (value == null) return null;
            return Kind(type) switch
            {
                ValueKind.Bool => Convert.ToBoolean(value is string text && uint.TryParse(text, out var number) ? number : value, CultureInfo.InvariantCulture),
                ValueKind.Float => Convert.ToSingle(value is string real ? real.Replace(',', '.') : value, CultureInfo.InvariantCulture),
                ValueKind.Signed => Convert.ToInt32(value, CultureInfo.InvariantCulture),
                ValueKind.Unsigned16 => value is bool bit ? (ushort)(bit ? 1 : 0) : Convert.ToUInt16(value, CultureInfo.InvariantCulture),
                _ => value is bool flag ? (flag ? 1u : 0u) : Convert.ToUInt32(value, CultureInfo.InvariantCulture),
            };
        }

        /// <summary>The bytes of the value as a variable of the type holds them, little end first.</summary>
        public byte[] ConvertFrom(object value, VariableType type)
        {
            var converted = ConvertTo(value, type);
            var bytes = converted switch
            {
                bool flag => BitConverter.GetBytes(flag ? 1 : 0),
                float real => BitConverter.GetBytes(real),
                int signed => BitConverter.GetBytes(signed),
                uint unsigned => BitConverter.GetBytes(unsigned),
                ushort unsigned16 => BitConverter.GetBytes((uint)unsigned16),
                _ => new byte[4],
            };
            return bytes.Take(Architecture.SizeOf(type)).ToArray();
        }

        private static object FromBytes(byte[] bytes, VariableType type)
        {
            var cell = new byte[4];
            Array.Copy(bytes, cell, Math.Min(bytes.Length, cell.Length));
            return Kind(type) switch
            {
                ValueKind.Bool => cell[0] != 0,
                ValueKind.Float => BitConverter.ToSingle(cell, 0),
                ValueKind.Signed => BitConverter.ToInt32(cell, 0),
                ValueKind.Unsigned16 => BitConverter.ToUInt16(cell, 0),
                _ => (object)BitConverter.ToUInt32(cell, 0),
            };
        }

        private static ValueKind Kind(VariableType type) => type switch
        {
            VariableType.Bool or VariableType.Bit or VariableType.Boolean or VariableType.@bool or VariableType.BOOL or VariableType.Binary
                or VariableType.BooleanVariable or VariableType.Coil or VariableType.DIGITAL => ValueKind.Bool,
            VariableType.Float or VariableType.REAL or VariableType.Real or VariableType.REALTYPE or VariableType.Float32 or VariableType.float32
                or VariableType.FloatVar or VariableType.FloatingPoint or VariableType.Single or VariableType.FP32 or VariableType.Float4 => ValueKind.Float,
            VariableType.Int32 or VariableType.INT32 or VariableType.Dint
                or VariableType.Signed32Bit or VariableType.SignedInteger or VariableType.Bit32INT => ValueKind.Signed,
            VariableType.Uint16 => ValueKind.Unsigned16,
            _ => ValueKind.Unsigned,
        };

        private enum ValueKind
        {
            Bool,
            Float,
            Signed,
            Unsigned16,
            Unsigned,
        }
    }

    /// <summary>Folders the program unpacks device utilities, firmware and its output to, under the user's local data, and the folder of device packets.</summary>
    public static class OwenLogicFolderPath
    {
        private static string Root => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ProgramRelayFBD");

        public static string OwenLogicBinDevicePath => Path.Combine(Root, "BinDevice");

        /// <summary>The device packets (<c>PR</c>, <c>EXT</c>) and utilities packets (<c>Utils</c>), in the user's application data, where the program reads its device packets.</summary>
        public static string DeviceBinPacketsPath => Path.Combine(System.Windows.Forms.Application.UserAppDataPath, "BinPackets");

        public static string OwenLogicFirmwaresPath => Path.Combine(Root, "Firmwares");

        public static string OwenLogicOutputPath => Path.Combine(Root, "Output");

        public static string STModulePath => Path.Combine(Root, "STModule");
    }
}

namespace Owen.ProgrammableRelay.ContainersVer2
{
    /// <summary>The folder of device utilities under its other brand's name: the same folder.</summary>
    public static class MelviDexFolderPath
    {
        public static string MelviDexBinDevicePath => OwenLogicFolderPath.OwenLogicBinDevicePath;
    }
}

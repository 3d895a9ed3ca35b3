using Owen.ProgrammableRelay;
using System;
using System.Text;

namespace ProgramRelayFBD.Helper
{
    /// <summary>
    /// Базовый класс конвертации значений с плавающей точкой с учетом их особенностей.
    /// </summary>
    public abstract class BaseSimulateFloatValueConverter
    {
        /// <summary>
        /// Converts the specified value back.
        /// </summary>
        /// <param name="value">The byte to convert back.</param>
        /// <returns>
        /// A converted value.
        /// </returns>
        internal abstract byte[] ConvertFrom(byte[] value);

        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>
        /// A converted value.
        /// </returns>
        internal abstract byte[] ConvertTo(byte[] value);

        internal static DefaultFloatConverter DefaultFloatConverter => _defaultFloatConverter;
        private static readonly DefaultFloatConverter _defaultFloatConverter = new DefaultFloatConverter();
    }

    /// <summary>
    /// Представляет класс конвертации значений с плавающей точкой в протоколе Modbus с учетом их особенностей.
    /// </summary>
    internal sealed class ModbusFloatConverter : BaseSimulateFloatValueConverter
    {
        private readonly bool _isReverseRegister;
        private readonly bool _isReverseByte;

        /// <inheritdoc/>
        /// <param name="isReverseRegister">Признак необходимости изменять порядок регистров в значении.</param>
        /// <param name="isReverseByte">Признак необходимости изменять порядок байтов в регистрах значения.</param>
        public ModbusFloatConverter(bool isReverseRegister, bool isReverseByte)
        {
            _isReverseRegister = isReverseRegister;
            _isReverseByte = isReverseByte;
        }

        /// <inheritdoc/>
        internal override byte[] ConvertFrom(byte[] value) => Reverse(value);

        /// <inheritdoc/>
        internal override byte[] ConvertTo(byte[] value) => Reverse(value);

        private byte[] Reverse(byte[] value)
        {
            // Register swap is applied first. When both flags are set, the byte swap is
            // applied to the swapped registers.
            if (_isReverseRegister)
            {
                var temp = VariableValueConverter.Instance.ConvertFrom(value, VariableType.Single);
                byte[] newBytes = new byte[temp.Length];
                // Swaps the two 16-bit halves. For example, bytes A B C D become C D A B.
                Array.ConstrainedCopy(temp, 0, newBytes, 2, 2);
                Array.ConstrainedCopy(temp, 2, newBytes, 0, 2);
                if (_isReverseByte)
                {
                    // Swaps the bytes inside each 16-bit half of the swapped registers.
                    Array.Reverse(newBytes, 0, 2);
                    Array.Reverse(newBytes, 2, 2);
                }
                return newBytes;
            }

            if (_isReverseByte)
            {
                var startValue = BitConverter.ToUInt32(VariableValueConverter.Instance.ConvertFrom(value, VariableType.Single), 0);
                // Swaps the bytes inside each 16-bit half. For example, 0xAABBCCDD becomes
                // 0xBBAADDCC.
                uint lowatedBits = (startValue << 8) & 0xFF00FF00;
                uint highatingBits = (startValue >> 8) & 0x00FF00FF;
                return BitConverter.GetBytes(lowatedBits | highatingBits);
            }

            // With neither flag set, the input array is returned unchanged rather than copied.
            return value;
        }
    }

    /// <summary>
    /// Представляет класс конвертации значений с плавающей точкой в протоколе Modbus
    /// по умолчанию.
    /// </summary>
    internal sealed class DefaultFloatConverter : BaseSimulateFloatValueConverter
    {
        /// <inheritdoc/>
        internal override byte[] ConvertFrom(byte[] value) => value;

        internal override byte[] ConvertTo(byte[] value) => value;
    }
}

// Device stand-in (the relay is not rebuilt): its analog inputs, which measure the signal applied to them.
namespace RelayDevice
{
    /// <summary>
    /// The analog inputs of the relay. Their settings are parameters by channel index, read and written like any other:
    /// sensor type (in-t), filter (f.tau), resistor in ohms (a.res), the coefficients of the converter (Adc.a, Adc.b) and the
    /// range of the measured value (Ain.L to Ain.H). The measured value (A.inn) follows the signal applied to the input:
    /// the converter reads a current as the voltage on the resistor, a voltage on a 10 V scale; the coefficients correct
    /// that reading, and the range spans it, a current loop from a fifth of its scale (4 mA of 20).
    /// </summary>
    internal sealed class AnalogInputs
    {
        /// <summary>The sensor type (in-t) of a current loop.</summary>
        private const int CurrentSensor = 11;

        private static readonly ushort Measured = ParameterFrames.NameHash("A.inn");

        private readonly Func<string, int, byte[]?> _read;
        private readonly float[] _signals;

        /// <param name="count">The number of analog inputs.</param>
        /// <param name="read">Reads a parameter of the relay by its name and index.</param>
        /// <param name="write">Writes a parameter of the relay by its name and index.</param>
        public AnalogInputs(int count, Func<string, int, byte[]?> read, Action<string, int, byte[]> write)
        {
            _read = read;
            _signals = new float[count];
            for (var i = 0; i < count; i++)
            {
                write("in-t", i, Integer(CurrentSensor));
                write("in.m", i, Integer(0));
                write("f.tau", i, Float(0.1f));
                write("a.res", i, Float(100));
                write("Adc.a", i, Float(1));
                write("Adc.b", i, Float(0));
                write("Ain.L", i, Float(0));
                write("Ain.H", i, Float(100));
            }
        }

        /// <summary>Applies a signal (mA or V, as the input's sensor takes) to an input, numbered from 0; false when there is no such input.</summary>
        public bool Apply(int input, float signal)
        {
            if (input < 0 || input >= _signals.Length)
                return false;
            _signals[input] = signal;
            return true;
        }

        /// <summary>The measured value when the parameter is one of an input; else null.</summary>
        public byte[]? Read(ushort hash, int index)
        {
            if (hash != Measured || index < 0 || index >= _signals.Length)
                return null;
            var current = ToInteger(_read("in-t", index)) == CurrentSensor;
            var resistor = ToFloat(_read("a.res", index));
            var reading = current ? _signals[index] * resistor / 10000 : _signals[index] / 10;
            var corrected = ToFloat(_read("Adc.a", index)) * reading + ToFloat(_read("Adc.b", index));
            var low = ToFloat(_read("Ain.L", index));
            var high = ToFloat(_read("Ain.H", index));
            var share = current ? (corrected * 500 / resistor - 0.2f) / 0.8f : corrected;
            return Float(low + (high - low) * share);
        }

        /// <summary>A float as the parameters carry it: its IEEE bytes, high byte first.</summary>
        private static byte[] Float(float value) => BitConverter.GetBytes(value).Reverse().ToArray();

        private static float ToFloat(byte[]? data) => data?.Length == 4 ? BitConverter.ToSingle(data.Reverse().ToArray(), 0) : 0;

        /// <summary>An enumeration's value as the parameters carry it: four bytes, high byte first.</summary>
        private static byte[] Integer(int value) => BitConverter.GetBytes(value).Reverse().ToArray();

        private static int ToInteger(byte[]? data) => data?.Aggregate(0, (value, b) => value << 8 | b) ?? 0;
    }
}

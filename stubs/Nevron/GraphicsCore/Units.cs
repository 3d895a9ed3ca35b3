// Stand-in for the diagram library's measurement units (Nevron.GraphicsCore).
namespace Nevron.GraphicsCore
{
    /// <summary>A unit of length, given by how many millimetres one unit is.</summary>
    [Serializable]
    public class NMeasurementUnit
    {
        protected NMeasurementUnit(string name, float millimeters)
        {
            Name = name;
            Millimeters = millimeters;
        }

        public string Name { get; }

        /// <summary>Millimetres per unit (pixels count at the converter's resolution).</summary>
        public float Millimeters { get; }

        public override string ToString() => Name;

        /// <summary>Units are equal by name, so a unit read back from a file equals the static one.</summary>
        public override bool Equals(object obj) => obj is NMeasurementUnit other && other.GetType() == GetType() && other.Name == Name;

        public override int GetHashCode() => Name.GetHashCode();
    }

    /// <summary>The graphic units: pixel, point, inch and millimetre.</summary>
    [Serializable]
    public class NGraphicsUnit : NMeasurementUnit
    {
        public static readonly NGraphicsUnit Pixel = new NGraphicsUnit("Pixel", 0f);
        public static readonly NGraphicsUnit Point = new NGraphicsUnit("Point", 25.4f / 72f);
        public static readonly NGraphicsUnit Inch = new NGraphicsUnit("Inch", 25.4f);
        public static readonly NGraphicsUnit Millimeter = new NGraphicsUnit("Millimeter", 1f);

        private NGraphicsUnit(string name, float millimeters) : base(name, millimeters) { }
    }

    /// <summary>The metric units.</summary>
    [Serializable]
    public class NMetricUnit : NMeasurementUnit
    {
        public static readonly NMetricUnit Millimeter = new NMetricUnit("Millimeter", 1f);
        public static readonly NMetricUnit Centimeter = new NMetricUnit("Centimeter", 10f);

        private NMetricUnit(string name, float millimeters) : base(name, millimeters) { }
    }

    /// <summary>Converts lengths between units at a given resolution.</summary>
    public class NMeasurementUnitConverter
    {
        private readonly float _dpiX;
        private readonly float _dpiY;

        public NMeasurementUnitConverter(float dpiX, float dpiY)
        {
            _dpiX = dpiX;
            _dpiY = dpiY;
        }

        public float ConvertX(NMeasurementUnit from, NMeasurementUnit to, float value) => Convert(from, to, value, _dpiX);

        public float ConvertY(NMeasurementUnit from, NMeasurementUnit to, float value) => Convert(from, to, value, _dpiY);

        private static float Convert(NMeasurementUnit from, NMeasurementUnit to, float value, float dpi)
        {
            float pixel = 25.4f / dpi;
            float mm = value * (NGraphicsUnit.Pixel.Equals(from) ? pixel : from.Millimeters);
            return mm / (NGraphicsUnit.Pixel.Equals(to) ? pixel : to.Millimeters);
        }
    }
}

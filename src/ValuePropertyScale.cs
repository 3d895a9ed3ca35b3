/*
 * Stores a time value scaled by a unit factor. SetScale picks the factor, SetValue multiplies the
 * input by it before the base conversion and range check, and GetValueScale divides it back out
 * for display. GetValueMs turns the stored figure into rounded milliseconds, and the export type
 * is reported as TimeSpan.
 */
using System;
using System.Globalization;

namespace ProgramRelayFBD
{
    [Serializable]
    public class ValuePropertyScale : ValueProperty
    {
        internal float ScaleTimeValue => this.scaleTimeValue;

        protected float scaleTimeValue = 1;

        public ValuePropertyScale() { }
        public ValuePropertyScale(object value, object min, object max)
            : base(value, min, max)
        { }

        public override bool SetValue(object value)
        {
            // Commas become dots and parsing is invariant. With the Min scale, input "1,5" becomes
            // 1.5 × 60 = 90, so min and max are checked against the scaled figure.
            return base.SetValue(Convert.ToSingle(value.ToString().Replace(",", "."), CultureInfo.InvariantCulture) * this.scaleTimeValue);
        }  

        internal float GetValueScale()
        {
            return Convert.ToSingle(this.Value) / this.ScaleTimeValue;
        }

        internal uint GetValueMs()
        {
            // Adding 0.5 before flooring rounds to the nearest unit. A stored 90 gives 90000, and
            // 0.0126 gives 12.6 + 0.5 = 13.1, floored to 13.
            return (uint)Math.Floor((Convert.ToSingle(this.Value) * 1000) + 0.5);
        }

        public override string ToString()
        {
            return GetValueScale().ToString();
        }

        public override object Clone()
        {
            var result = base.Clone() as ValuePropertyScale;
            result.scaleTimeValue = this.scaleTimeValue;
            return result;
        }

        internal void SetScale(TimeScale scale)
        {
            // A TimeScale value not listed here leaves the factor unchanged.
            switch (scale)
            {
                case TimeScale.Sec:
                    this.scaleTimeValue = 1;
                    break;
                case TimeScale.Min:
                    this.scaleTimeValue = 60;
                    break;
                case TimeScale.Hour:
                    this.scaleTimeValue = 60 * 60;
                    break;
                case TimeScale.Day:
                    this.scaleTimeValue = 60 * 60 * 24;
                    break;
            }
        }
        public override string GetExportType()
        {
            return typeof(TimeSpan).FullName;
        }
    }
}

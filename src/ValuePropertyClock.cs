/*
 * Represents a clock setting of day, month, hour, minute and second, where each field can be
 * masked out, and packs it into a 32-bit word. SetValue accepts text in dd.MM H:mm:ss form, keeps
 * the parsed DateTime in date and also passes it to the base value. ToString shows each masked-out
 * field as --.
 */
using System;
using System.Globalization;

namespace ProgramRelayFBD
{
    [Serializable]
    public class ValuePropertyClock : ValueProperty
    {
        [Flags]
        public enum UseMask : int
        {
            second = 0x01,
            minute = 0x02,
            hour = 0x04,
            day = 0x08,
            month = 0x10
        }

        /// <summary>
        /// All five fields are enabled by default.
        /// </summary>
        private UseMask mask = UseMask.second | UseMask.minute | UseMask.hour | UseMask.day | UseMask.month;
        
        /// <summary>
        /// UsingMask is not serialized, so it reads false after deserialization while mask keeps
        /// its stored bits.
        /// </summary>
        [NonSerialized]
        private bool usingMask;

        public bool UsingMask
        {
            get { return usingMask; }
            set { usingMask = value; }
        }

        private DateTime date;
        public DateTime Date
        {
            get { return this.date; }
            set { this.date = value; }
        }

        internal UseMask Mask
        {
          get { return this.mask;}
          set { this.mask = value;}
        }

        public ValuePropertyClock() { }
        public ValuePropertyClock(DateTime value, bool usingMask)
            : base(value)
        {
            this.date = value;
            this.usingMask = usingMask;
        }

        public override bool SetValue(object value)
        {
            // Input such as "05.03 7:04:09" parses to 5 March, 07:04:09 in the current culture.
            // Any other shape returns false and leaves date untouched.
            if (DateTime.TryParseExact(value.ToString(), "dd.MM H:mm:ss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None, out var result))
            {
                this.date = result;
                return base.SetValue(result);
            }
            return false;
        }

        internal uint ConvertToInt32()
        {
            // Seconds take bits 0-5, minutes start at bit 6, hours at 12, day at 17, month
            // occupies 22-25, and the mask starts at bit 26; a masked-out field contributes 0. For
            // 5 March 07:04:09 with the full mask this gives 9 + 256 + 28672 + 655360 + 12582912 +
            // (31<<26) = 2093641993. When UsingMask is false the top field is 0x1F whatever Mask
            // holds.
            return (((this.Mask & UseMask.second) != 0) ? (uint)this.date.Second : 0)
                | (((this.Mask & UseMask.minute) != 0) ? (uint)this.date.Minute : 0) << 6
                | (((this.Mask & UseMask.hour) != 0) ? (uint)this.date.Hour : 0) << 12
                | (((this.Mask & UseMask.day) != 0) ? (uint)this.date.Day : 0) << 17
                | (((this.Mask & UseMask.month) != 0) ? (uint)this.date.Month : 0) << 22
                | ((this.UsingMask ? (uint)this.mask : 0x1F) << 26);
        }

        public override string ToString()
        {
            // Hour is not zero-padded while the other fields use two digits, so 07:04:09 on 5
            // March shows as 05.03 7:04:09, the same shape SetValue parses.
            return string.Format(@"{0}.{1} {2}:{3}:{4}",
                ((this.Mask & UseMask.day) == 0) ? "--" : this.date.Day.ToString("D2", CultureInfo.CurrentCulture),
                ((this.Mask & UseMask.month) == 0) ? "--" : this.date.Month.ToString("D2", CultureInfo.CurrentCulture),
                ((this.Mask & UseMask.hour) == 0) ? "--" : this.date.Hour.ToString(CultureInfo.CurrentCulture),
                ((this.Mask & UseMask.minute) == 0) ? "--" : this.date.Minute.ToString("D2", CultureInfo.CurrentCulture),
                ((this.Mask & UseMask.second) == 0) ? "--" : this.date.Second.ToString("D2", CultureInfo.CurrentCulture));
        }

        public override object Clone()
        {
            var result = base.Clone() as ValuePropertyClock;
            // base.Clone copies only the value and the bounds, so the clock-specific fields are
            // copied here.
            result.date = this.date;
            result.mask = this.mask;
            result.usingMask = this.usingMask;
            return result;
        }
    }
}

/*
 * Shows a weekday flag set as a "; "-separated list of abbreviated day names in the current
 * culture, Monday first.
 */
using System;
using System.Globalization;

namespace ProgramRelayFBD
{
    [Serializable]
    public class ValuePropertyWeek : ValueProperty
    {
        public ValuePropertyWeek() { }

        public ValuePropertyWeek(object value)
            : base(value)
        { }

        public override string ToString()
        {
            // The cast throws unless Value is an ElementClockWeek.Week.
            var week = (ElementClockWeek.Week)this.Value;
            var result = new System.Text.StringBuilder();

            if ((week & ElementClockWeek.Week.Monday) != 0)
            {
                // Each set flag is shown by formatting, with "ddd", a fixed date that falls on
                // that weekday, so the day names follow the current culture.
                result.Append(new DateTime(2010, 8, 2).ToString("ddd", CultureInfo.CurrentCulture) + "; ");
            }
            if ((week & ElementClockWeek.Week.Tuesday) != 0)
            {
                result.Append(new DateTime(2010, 8, 3).ToString("ddd", CultureInfo.CurrentCulture) + "; ");
            }
            // The Environment flag is rendered from the date one day after the Tuesday date.
            if ((week & ElementClockWeek.Week.Environment) != 0)
            {
                result.Append(new DateTime(2010, 8, 4).ToString("ddd", CultureInfo.CurrentCulture) + "; ");
            }
            if ((week & ElementClockWeek.Week.Thursday) != 0)
            {
                result.Append(new DateTime(2010, 8, 5).ToString("ddd", CultureInfo.CurrentCulture) + "; ");
            }
            if ((week & ElementClockWeek.Week.Friday) != 0)
            {
                result.Append(new DateTime(2010, 8, 6).ToString("ddd", CultureInfo.CurrentCulture) + "; ");
            }
            if ((week & ElementClockWeek.Week.Saturday) != 0)
            {
                result.Append(new DateTime(2010, 8, 7).ToString("ddd", CultureInfo.CurrentCulture) + "; ");
            }
            if ((week & ElementClockWeek.Week.Sunday) != 0)
            {
                result.Append(new DateTime(2010, 8, 8).ToString("ddd", CultureInfo.CurrentCulture) + "; ");
            }
            // Each name adds "; ", so the last two characters are trimmed. An empty flag set
            // leaves the builder empty and returns "". For example, Monday and Friday in an
            // English culture give "Mon; Fri".
            if (result.Length < 2)
            {
                return "";
            }
            return result.ToString(0, result.Length - 2);
        }
    }
}

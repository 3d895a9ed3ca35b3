/*
 * Builds a two-entry name map for the BLINK converter from resources String78 and String79, with
 * values 0 and 1. It throws InvalidOperationException if either lookup is null or empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;


namespace ProgramRelayFBD.ConvertersByWriteToFb
{
    /// <summary>
    /// Конвертер генератора BLINK
    /// </summary>
    internal sealed class BlinkConverter : BaseCreatorConverter
    {
        internal override Dictionary<string, int> GetListNameVariable(CultureInfo culture)
        {
            var names = new Dictionary<string, int>();
            var name = resources.GetString("String78", culture);
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException();
            }
            // If both resource strings were equal, the second assignment would overwrite this key,
            // leaving a single entry with value 1.
            names[name] = 0;
            name = resources.GetString("String79", culture);
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException();
            }
            names[name] = 1;
            return names;
        }
    }
}

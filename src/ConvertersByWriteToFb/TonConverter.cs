/*
 * Returns a one-entry map from the culture's String126 resource to 0, and throws
 * InvalidOperationException if that string is null or empty for the culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;


namespace ProgramRelayFBD.ConvertersByWriteToFb
{
    /// <summary>
    /// Конвертер таймера TON
    /// </summary>
    internal sealed class TonConverter : BaseCreatorConverter
    {
        internal override Dictionary<string, int> GetListNameVariable(CultureInfo culture)
        {
            var names = new Dictionary<string, int>();
            var name = resources.GetString("String126", culture);
            // The check comes before the assignment, so the dictionary never holds a null key,
            // which would throw ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException();
            }
            names[name] = 0;
            return names;
        }
    }
}

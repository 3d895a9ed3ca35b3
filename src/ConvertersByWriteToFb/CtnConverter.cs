/*
 * Returns a one-entry map from the culture's String74 resource to 3, and throws
 * InvalidOperationException when that resource is null or empty for the culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;


namespace ProgramRelayFBD.ConvertersByWriteToFb
{
    /// <summary>
    /// Конвертер счетчика CTN
    /// </summary>
    internal sealed class CtnConverter : BaseCreatorConverter
    {
        internal override Dictionary<string, int> GetListNameVariable(CultureInfo culture)
        {
            var names = new Dictionary<string, int>();
            var name = resources.GetString("String74", culture);
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException();
            }
            // Value 3, unlike the 0 used by the other single-entry converters, while the key is
            // the same String74 that CtConverter maps to 0.
            names[name] = 3;
            return names;
        }
    }
}

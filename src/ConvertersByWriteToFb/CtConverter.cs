/*
 * Returns a one-entry map from the culture's String74 resource to 0, and throws
 * InvalidOperationException when that resource is missing or empty for the culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;


namespace ProgramRelayFBD.ConvertersByWriteToFb
{
    /// <summary>
    /// Конвертер счетчика CT
    /// </summary>
    internal sealed class CtConverter : BaseCreatorConverter
    {
        internal override Dictionary<string, int> GetListNameVariable(CultureInfo culture)
        {
            var names = new Dictionary<string, int>();
            var name = resources.GetString("String74", culture);
            if (string.IsNullOrEmpty(name))
            {
                throw new InvalidOperationException();
            }
            // CtnConverter uses the same String74 key; only the mapped value differs, 0 here and 3
            // there.
            names[name] = 0;
            return names;
        }
    }
}

using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace ProgramRelayFBD
{
    static partial class ExtensionMethods
    {
        public static IEnumerable<ParameterLocation> GetContainerParameterPaths(this IEnumerable<InOutDescription> intOutDescriptions)
        {
            // Distinct collapses descriptions that map to the same container location, so each
            // parameter path appears once even when several inputs or outputs share it.
            return intOutDescriptions
                .Select(item => item.CreateContainerParameterLocation())
                .Distinct();
        }

        /// <summary>Splits a dictionary entry into its key and value, as <c>foreach (var (key, value) in dictionary)</c> does.</summary>
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }

        /// <summary>
        /// The value the converter reads from the text; <paramref name="defaultValue"/> when there is no text or the converter cannot read it.
        /// </summary>
        public static object ConvertFromStringOrDefault(this TypeConverter converter, string text, object defaultValue)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return defaultValue;
            }

            try
            {
                return converter.ConvertFromString(text) ?? defaultValue;
            }
            catch (Exception exception) when (exception is FormatException || exception is NotSupportedException
                                              || exception is OverflowException || exception.InnerException is FormatException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Copies the files of the directory into <paramref name="destinationDirectory"/>, which is created when missing,
        /// overwriting files of the same name; with <paramref name="copySubDirectories"/> its sub-directories are copied the same way.
        /// </summary>
        public static void DirectoryCopy(this DirectoryInfo source, string destinationDirectory, bool copySubDirectories)
        {
            if (!source.Exists)
            {
                throw new DirectoryNotFoundException(source.FullName);
            }

            Directory.CreateDirectory(destinationDirectory);
            foreach (var file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(destinationDirectory, file.Name), true);
            }

            if (copySubDirectories)
            {
                foreach (var directory in source.GetDirectories())
                {
                    directory.DirectoryCopy(Path.Combine(destinationDirectory, directory.Name), true);
                }
            }
        }
    }
}

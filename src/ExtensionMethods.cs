using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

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

        /// <summary>
        /// The control's parents, nearest first, up to the top-level control.
        /// </summary>
        [Obsolete]
        public static IEnumerable<Control> GetParents(this Control control)
        {
            for (var parent = control.Parent; parent != null; parent = parent.Parent)
            {
                yield return parent;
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

using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using System;
using System.Collections.Generic;
using System.ComponentModel;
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
        /// The node and its parents, nearest first, up to the root of its document.
        /// </summary>
        public static IEnumerable<Nevron.Dom.INNode> GetSelfAndParentNodes(this Nevron.Dom.INNode node)
        {
            for (var current = node; current != null; current = current.ParentNode)
            {
                yield return current;
            }
        }

        /// <summary>
        /// The parents of the control, nearest first, up to the top-level form.
        /// </summary>
        public static IEnumerable<Control> GetParents(this Control control)
        {
            for (var parent = control.Parent; parent != null; parent = parent.Parent)
            {
                yield return parent;
            }
        }
    }
}

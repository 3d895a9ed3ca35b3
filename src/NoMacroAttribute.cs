using System;
using System.Linq;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Свойство (или весь набор свойств), которое не выносится в параметры макроса.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class)]
    public sealed class NoMacroAttribute : Attribute
    {
        /// <summary>
        /// Отмечено ли свойство этим атрибутом.
        /// </summary>
        internal static bool IsNoMacro(BasePropertyItem property)
        {
            return property.GetAttributes().Any(item => item is NoMacroAttribute);
        }
    }
}

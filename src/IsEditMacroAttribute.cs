using System;
using System.Linq;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Свойство, которое настраивает вынос параметров в макрос; оно показывается только при редактировании макроса.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IsEditMacroAttribute : Attribute
    {
        /// <summary>
        /// Отмечено ли свойство этим атрибутом.
        /// </summary>
        internal static bool IsEditMacro(BasePropertyItem property)
        {
            return property.GetAttributes().Any(item => item is IsEditMacroAttribute);
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace ProgramRelayFBD
{
    /// <summary>
    /// An entry for a combo box bound by the NameProperty and ValueProperty names.
    /// </summary>
    internal sealed class ComboBoxItem
    {
        internal const string NameProperty = "Name";
        internal const string ValueProperty = "Value";

        public string Name { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Builds one item per enum value of T. Values marked [Browsable(false)] and values
        /// rejected by either predicate are skipped. A null predicate accepts everything.
        /// </summary>
        internal static IEnumerable<ComboBoxItem> GetItems<T>(Func<FieldInfo, bool> predicateFieldInfo, Func<T, bool> predicateValue = null)
        {
            Type type = typeof(T);

            return from item in Enum.GetValues(typeof(T)).Cast<T>()
                   where predicateValue == null || predicateValue(item)
                   let name = Enum.GetName(type, item)
                   let info = type.GetField(name)
                   let attr = (DescriptionAttribute)Attribute.GetCustomAttribute(info, typeof(DescriptionAttribute), false)
                   let browsable = (BrowsableAttribute)Attribute.GetCustomAttribute(info, typeof(BrowsableAttribute))
                   where browsable == null || browsable.Browsable
                   where predicateFieldInfo == null || predicateFieldInfo(info)
                   select new ComboBoxItem
                   {
                       // The DescriptionAttribute text is the display name when present. Otherwise
                       // the enum member name is used.
                       Name = attr != null ? attr.Description : name,
                       Value = item
                   };
        }
    }
}

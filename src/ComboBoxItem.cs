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
        /// Builds one item per enum member of T. Members marked [Browsable(false)] and values
        /// rejected by either predicate are skipped. A null predicate accepts everything.
        /// </summary>
        internal static IEnumerable<ComboBoxItem> GetItems<T>(Func<FieldInfo, bool> predicateFieldInfo, Func<T, bool> predicateValue = null)
        {
            Type type = typeof(T);

            // Each member is read with its own attributes, so a value that stands under several
            // names is offered once, under the name that is not hidden.
            return from info in type.GetFields(BindingFlags.Public | BindingFlags.Static)
                   let item = (T)info.GetValue(null)
                   where predicateValue == null || predicateValue(item)
                   let name = info.Name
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

using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Показывает коллекцию в таблице свойств числом её элементов; сама коллекция правится своим редактором.
    /// </summary>
    public class CollectionTypeConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is ICollection collection)
                return string.Format(culture, "({0})", collection.Count);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

/*
 * Shows the enum values as an expandable property-grid row: the row displays a fixed resource
 * text, and its children are the view model's enum values.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    internal sealed class MappingParameterListStringConverter : TypeConverter
    {
        #region Nested type: Nested Classes

        private class EnumValuePropertyDescriptor : SimplePropertyDescriptor
        {
            private readonly string _value;
            public EnumValuePropertyDescriptor(string name, string value, Attribute[] attributes) : base(typeof(string), name, typeof(string), attributes)
            {
                _value = value;
            }
            public override object GetValue(object component) => _value;
            /// <summary>
            /// Writes are discarded; each child keeps the text captured when the collection was
            /// built.
            /// </summary>
            public override void SetValue(object component, object value)
            {
            }
        }
        #endregion Nested type: Nested Classes

        public override bool GetPropertiesSupported(ITypeDescriptorContext context) => true;

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Works only when the grid's object is a MappingParameterViewModel; otherwise throws
            // InvalidOperationException.
            var mappingParameterViewModel = context.Instance as MappingParameterViewModel ?? throw new InvalidOperationException();
            var attrs = new Attribute[] { new ReadOnlyAttribute(true) };

            // Each enum value becomes a read-only child named by its number in invariant culture,
            // e.g. pair (3, "Off") gives child "3" showing "Off"; the collection itself is created
            // read-only.
            return new PropertyDescriptorCollection((from pair in mappingParameterViewModel.EnumValues
                                                     select new EnumValuePropertyDescriptor(pair.Key.ToString(CultureInfo.InvariantCulture), pair.Value, attrs)).Cast<PropertyDescriptor>().ToArray(), true);
        }

        /// <summary>
        /// Returns the same text for any value and destination type.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
            Resources.EditPropertyValue;
    }
}

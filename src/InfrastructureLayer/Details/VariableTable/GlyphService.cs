using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

namespace ProgramRelayFBD.InfrastructureLayer.Details.VariableTable
{
    /// <summary>
    /// Gives a property grid the icons to show beside its properties: each handler of
    /// QueryPropertyUIValueItems adds the items of a property to the list.
    /// </summary>
    public sealed class GlyphService : IPropertyValueUIService
    {
        public event PropertyValueUIHandler QueryPropertyUIValueItems;

        public event EventHandler PropertyUIValueItemsChanged;

        public void AddPropertyValueUIHandler(PropertyValueUIHandler newHandler)
        {
            QueryPropertyUIValueItems += newHandler;
        }

        public void RemovePropertyValueUIHandler(PropertyValueUIHandler newHandler)
        {
            QueryPropertyUIValueItems -= newHandler;
        }

        public PropertyValueUIItem[] GetPropertyUIValueItems(ITypeDescriptorContext context, PropertyDescriptor propDesc)
        {
            var items = new ArrayList();
            QueryPropertyUIValueItems?.Invoke(context, propDesc, items);
            return (PropertyValueUIItem[])items.ToArray(typeof(PropertyValueUIItem));
        }

        public void NotifyPropertyValueUIItemsChanged()
        {
            PropertyUIValueItemsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

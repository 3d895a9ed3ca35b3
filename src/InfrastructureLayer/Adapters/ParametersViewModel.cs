/*
 * Acts as the property-grid object, with a property list fixed at construction: the supplied
 * dynamic descriptors come first, then the class's own reflected properties such as Comment.
 * Attribute, event, converter and editor lookups go to TypeDescriptor with the flag that skips
 * custom descriptors. Both GetProperties overloads ignore the attribute filter and return the same
 * collection. Comment reads and writes straight through to the element properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ProgramRelayFBD.MVP;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

public class ParametersViewModel : BaseViewModelWithDataAnnotation, ICustomTypeDescriptor
{
    private readonly IDynamicElementProperties _elementProperties;
    private readonly PropertyDescriptorCollection _propertyDescriptorCollection;

    [Browsable(true)]
    [MyCategory("PropertyGrid_Misc")]
    [MyDisplayName("String46")]
    [MyDescription("String50")]
    public string Comment { get => _elementProperties.Comment; set => _elementProperties.Comment = value; }

    public ParametersViewModel(IEnumerable<PropertyDescriptor> properties, IDynamicElementProperties elementProperties) : base(null)
    {
        _elementProperties = elementProperties;
        // The list is built once, so descriptors supplied later are never shown.
        _propertyDescriptorCollection = new PropertyDescriptorCollection(properties.Concat(GetDefaultPropertyDescriptors()).ToArray());
    }

    #region ICustomTypeDescriptor implementation

    public AttributeCollection GetAttributes()
        => TypeDescriptor.GetAttributes(this, true);

    public string GetClassName()
        => TypeDescriptor.GetClassName(this, true);

    public string GetComponentName()
        => TypeDescriptor.GetComponentName(this, true);

    public TypeConverter GetConverter()
        => TypeDescriptor.GetConverter(this, true);

    public EventDescriptor GetDefaultEvent()
        => TypeDescriptor.GetDefaultEvent(this, true);

    public PropertyDescriptor GetDefaultProperty()
        => null;

    public object GetEditor(Type editorBaseType)
        => TypeDescriptor.GetEditor(this, editorBaseType, true);

    public EventDescriptorCollection GetEvents()
        => TypeDescriptor.GetEvents(this, true);

    public EventDescriptorCollection GetEvents(Attribute[] attributes)
    {
        return TypeDescriptor.GetEvents(this, attributes, true);
    }

    public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        return _propertyDescriptorCollection;
    }

    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
    {
        return ((ICustomTypeDescriptor)this).GetProperties(Array.Empty<Attribute>());
    }

    /// <summary>
    /// Every descriptor, dynamic ones included, gets this object as its owner, so the grid passes
    /// this view model as the component to GetValue and SetValue.
    /// </summary>
    public object GetPropertyOwner(PropertyDescriptor pd)
    {
        return this;
    }
    #endregion

    /// <summary>
    /// The true flag makes TypeDescriptor reflect on the class instead of calling this object's
    /// GetProperties. Without it, the call would read _propertyDescriptorCollection before the
    /// constructor has assigned it.
    /// </summary>
    private IEnumerable<PropertyDescriptor> GetDefaultPropertyDescriptors() =>
        TypeDescriptor.GetProperties(this, Array.Empty<Attribute>(), true)
            .Cast<PropertyDescriptor>()
            .Select(pd => pd);
}

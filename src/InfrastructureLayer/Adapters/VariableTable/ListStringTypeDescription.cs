/*
 * Forwards everything to the wrapped descriptor except GetEditor. GetEditor returns a new
 * MappingParameterListStringEditor for the provider's presenter, whatever editor base type is
 * asked for.
 */
using System;
using System.ComponentModel;


namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    public sealed class ListStringTypeDescription : CustomTypeDescriptor
    {
        private readonly ListStringDescriptionProvider _provider;
        private readonly Type _objectType;

        public ListStringTypeDescription(ListStringDescriptionProvider provider, ICustomTypeDescriptor descriptor, Type objectType)
            : base(descriptor)
        {
            // Null arguments fail at construction instead of at the first lookup.
            if (descriptor == null)
            {
                throw new ArgumentNullException(nameof(descriptor));
            }
            _provider = provider ?? throw new ArgumentNullException(nameof(provider));
            _objectType = objectType ?? throw new ArgumentNullException(nameof(objectType));
        }

        public override object GetEditor(Type editorBaseType)
        {
            return new MappingParameterListStringEditor(_provider.ExtensionPanelPresenter);
        }
    }
}

/*
 * Captures the provider already registered for the type when it is built and delegates descriptor
 * creation to it. Each result is wrapped in ListStringTypeDescription, which hands out an editor
 * bound to this presenter.
 */
using System;
using System.ComponentModel;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    public sealed class ListStringDescriptionProvider : TypeDescriptionProvider
    {
        private readonly TypeDescriptionProvider _baseProvider;
        public ListStringDescriptionProvider(Type type, ExtensionPanelPresenter presenter)
        {
            _baseProvider = TypeDescriptor.GetProvider(type);
            ExtensionPanelPresenter = presenter;
        }

        public ExtensionPanelPresenter ExtensionPanelPresenter { get; }
        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            return new ListStringTypeDescription(this, _baseProvider.GetTypeDescriptor(objectType, instance), objectType);
        }
    }
}

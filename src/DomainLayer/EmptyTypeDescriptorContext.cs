/*
 * A single shared type descriptor context with no container, instance or property descriptor,
 * which returns null for any service.
 */
namespace ProgramRelayFBD.DomainLayer
{
    using System;
    using System.ComponentModel;

    internal sealed class EmptyTypeDescriptorContext : ITypeDescriptorContext
    {
        public static ITypeDescriptorContext Insance { get; } = new EmptyTypeDescriptorContext();

        private EmptyTypeDescriptorContext() { }

        public IContainer? Container { get; }

        public object? Instance { get; }

        public PropertyDescriptor? PropertyDescriptor { get; }

        public object? GetService(Type serviceType) => null;

        /// <summary>
        /// Returning false reports that the component may not be changed.
        /// </summary>
        public bool OnComponentChanging() => false;

        public void OnComponentChanged() { }
    }
}

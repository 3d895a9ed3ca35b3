using System;
using System.ComponentModel;

namespace ProgramRelayFBD.InfrastructureLayer.Details.VariableTable
{
    /// <summary>
    /// A site for a control outside a designer: it names the control and hands out the services
    /// added to it, so that the control (a property grid) can ask for them.
    /// </summary>
    public sealed class SimpleSite : ISite
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public IComponent Component { get; set; }

        public IContainer Container => null;

        public bool DesignMode => false;

        public string Name { get; set; }

        /// <summary>
        /// A later service of the same type replaces the earlier one.
        /// </summary>
        public void AddService<T>(T service)
        {
            _services[typeof(T)] = service;
        }

        public object GetService(Type serviceType)
        {
            return _services.TryGetValue(serviceType, out var service) ? service : null;
        }
    }
}

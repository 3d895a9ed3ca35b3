/*
 * Applies the target device's input filter capability. When the active layer holds input elements,
 * each one's discrete input properties get CanFilter set to the device's capability and nothing
 * else happens. Otherwise a domain event adds an InputFilterModel to the project settings or
 * removes that model type.
 */
namespace ProgramRelayFBD.DomainLayer
{
    using ProgramRelayFBD.DomainLayer.Events;
    using ProgramRelayFBD.DomainLayer.Interfaces;
    using ProgramRelayFBD.Elements.DynamicElements;
    using ProgramRelayFBD.Models;
    using Owen.ExternalInterfaces;
    using System.Linq;
    using Owen.General;
    using Owen.ProgrammableRelay;

    internal sealed class InputFilterPlatformRule : IChangeTargetPlatformRule
    {
        readonly DrawingDocument _project;

        public InputFilterPlatformRule(DrawingDocument project)
        {
            this._project = project;
        }

        public void Run(DeviceDescription deviceDescription)
        {
            if (this._project is not null)
            {
                var inputs = this._project.ActiveLayer.Nodes.OfType<BaseInputDynamicElement>().ToList();

                if (inputs.Count > 0)
                {
                    bool canFilter = deviceDescription.CanFilterInput;

                    // Inputs whose properties are not IDiscreteInputProperties are left unchanged.
                    foreach (IDiscreteInputProperties properties in inputs.Select(item => item.Properties).OfType<IDiscreteInputProperties>())
                    {
                        properties.CanFilter = canFilter;
                    }

                    // Returning here means no settings event is raised while input elements exist.
                    return;
                }
            }

            if (!deviceDescription.CanFilterInput)
            {
                DomainEvents.Raise(new ModelToRemoveFromProjectSettingsDiscoveredEvent(typeof(InputFilterModel)));
            }
            else
            {
                DomainEvents.Raise(new ModelForAddToProjectSettingsDiscoveredEvent(new InputFilterModel()));
            }
        }
    }
}

/*
 * Singleton specification that treats a port as available when no plugs are connected to it.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.SchemeModels
{
    internal sealed class PortIsAvailableSpecification : ISpecification<PortConnection>
    {
        private PortIsAvailableSpecification() {}
        
        public bool IsSatisfied(PortConnection port)
        {
            // Every PortConnection is cast to NPort; a null plugs list and an empty one both count
            // as available.
            return ((Nevron.Diagram.NPort)port).Plugs == null || ((Nevron.Collections.NList) ((Nevron.Diagram.NPort) port).Plugs).Count == 0;
        }

        public static ISpecification<PortConnection> Instance { get; } = new PortIsAvailableSpecification();
    }
}

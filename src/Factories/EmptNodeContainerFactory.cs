/*
 * A singleton node container factory that always returns null and ignores model and host; its
 * private constructor keeps Instance the only instance.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.Factories
{
    internal sealed class EmptNodeContainerFactory : INodeContainerFactory
    {
        internal static EmptNodeContainerFactory Instance { get; } = new EmptNodeContainerFactory();

        private EmptNodeContainerFactory()
        {
        }
        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host)
        {
            return null;
        }
    }
}

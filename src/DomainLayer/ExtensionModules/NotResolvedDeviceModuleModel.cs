/*
 * Stands in as a device module model when the real one could not be resolved. Every property
 * accessor and method throws ObjeсtWasNotResolvedException, so any use of it fails instead of
 * returning data. It exists as one shared Instance behind a private constructor, so callers can
 * detect it by reference comparison before touching any member.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.DomainLayer.ExtensionModules
{
    public sealed class NotResolvedDeviceModuleModel : IDeviceModuleModelInfo, IModelInfo
    {
        public static IDeviceModuleModelInfo Instance { get; } = new NotResolvedDeviceModuleModel();

        private NotResolvedDeviceModuleModel()
        { }

        public bool IsModified
        {
            // Even assigning IsModified or SlotNumber throws, so code that only writes to a model
            // must check for this instance first.
            get => throw new ObjeсtWasNotResolvedException();
            set => throw new ObjeсtWasNotResolvedException();
        }

        public IModelInfo ParentModelInfo => throw new ObjeсtWasNotResolvedException();


        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            throw new ObjeсtWasNotResolvedException();
        }


        public IList<IModelInfo> GetModelChildren()
        {
            throw new ObjeсtWasNotResolvedException();
        }

        /// <summary>
        /// No yield is used here, so the exception is raised at the call itself, not on first
        /// enumeration.
        /// </summary>
        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            throw new ObjeсtWasNotResolvedException();
        }

        public Guid UniqueId => throw new ObjeсtWasNotResolvedException();

        public string Name => throw new ObjeсtWasNotResolvedException();

        public string HardwareDev => throw new ObjeсtWasNotResolvedException();

        public uint SlotNumber
        {
            get => throw new ObjeсtWasNotResolvedException();
            set => throw new ObjeсtWasNotResolvedException();
        }


        public List<Guid> InputIdentificators => throw new ObjeсtWasNotResolvedException();

        public List<Guid> OutputIdentificators => throw new ObjeсtWasNotResolvedException();
    }
}

/*
 * Supplies a single shared factory whose CreateModuleParameters returns null for any input. The
 * private constructor leaves Instance as the only object.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay.Helper;
using Owen.ProgrammableRelay.LowLevelStructures;

namespace ProgramRelayFBD.Helper
{
    internal sealed class EmptyModuleParametersFactory : IDeviceModuleParametersFactory
    {
        internal static IDeviceModuleParametersFactory Instance => _instance;

        private EmptyModuleParametersFactory() { }

        /// <summary>
        /// All arguments are ignored.
        /// </summary>
        public BaseModuleParameters CreateModuleParameters(IEnumerable<IParameter> inputParameters, IEnumerable<IParameter> outputParameters, IGeneratorFacade generatorFacade)
        {
            return null;
        }

        private static readonly IDeviceModuleParametersFactory _instance
            = new EmptyModuleParametersFactory();
    }
}

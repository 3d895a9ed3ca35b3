/*
 * Makes sure every network variable known to the variable manager has a mapping parameter. A
 * missing one is created from the variable's name and type, with its other two values left null.
 */
using System;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands
{
    public sealed class DeserializeMappingParametersByNetworkVariablesCommand : ICommand
    {
        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly IVariableManager _variableManager;

        public DeserializeMappingParametersByNetworkVariablesCommand(IMappingParameterRepository mappingParameterRepository, IVariableManager variableManager)
        {
            _mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
            _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
        }

        public void Execute()
        {
            // OfType keeps only NetworkVariableInfo entries; other variables returned for the null
            // argument are ignored.
            var networkVariableInfos = _variableManager.GetVariables(null).OfType<NetworkVariableInfo>();

            foreach (var item in networkVariableInfos)
            {
                // Existing mappings, keyed by the variable's unique id, are left untouched, so
                // running the command twice adds nothing the second time.
                if (!_mappingParameterRepository.ContainsByVariableUniqueId(item.UniqueId))
                {
                    _mappingParameterRepository.Store(item.UniqueId,
                        new MappingParameter(item.NameVariable, item.TypeVariable, null, null));
                }
            }
        }
    }
}

/*
 * Indexes variable descriptions by the device parameter location each one references, so a
 * location can be resolved back to its variable. The constructor builds the dictionary from every
 * VariableReferenceFromContainer reference of every variable, and the lookup method only reads it.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings
{
    /// <summary>
    /// Репозиторий переменных устройства.
    /// </summary>
    internal sealed class LinkedVariablesRepository
    {
        private readonly Dictionary<DeviceInstanceParameter, BaseVariableInfo> _variableInfos;

        internal LinkedVariablesRepository(IEnumerable<BaseVariableInfo> variableInfos)
        {
            // A variable with several such references gets one entry per reference. Two references
            // that map to equal keys make ToDictionary throw ArgumentException.
            this._variableInfos = (from variable in variableInfos
                                   from reference in variable.GetReferences().OfType<VariableReferenceFromContainer>()
                                   select (DeviceInstanceParameter.FromVariableReference(reference), variable)).ToDictionary(item => item.Item1, item => item.Item2);
        }

        /// <summary>
        /// Получить описание переменной по её расположению
        /// </summary>
        /// <param name="parameter">Расположение переменной</param>
        public BaseVariableInfo GetByDeviceInstanceParameter(DeviceInstanceParameter parameter)
        {
            // A location with no entry yields the default value rather than throwing.
            _ = this._variableInfos.TryGetValue(parameter, out var variable);
            return variable;
        }
    }
}

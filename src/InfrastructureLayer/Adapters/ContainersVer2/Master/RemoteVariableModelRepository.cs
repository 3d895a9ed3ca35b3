/*
 * Holds remote variable models in memory, keyed first by device id and then by variable id. The
 * map is filled once in the constructor from the RS485 devices of the project settings; after that
 * Store and RemoveByUniqueId change only this map.
 */
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;

internal sealed class RemoteVariableModelRepository : IRemoteVariableModelRepository
{
    private readonly Dictionary<Guid, Dictionary<Guid, RemoteVariableModel>> _variableModels;

    internal RemoteVariableModelRepository(IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        // ToDictionary throws ArgumentException if two devices, or two variables of one device,
        // share a unique id.
        _variableModels = projectSettingsModelRepo.GetRs485Devices()
            .ToDictionary(item => item.UniqueId, item => item.GetDeviceVariables().OfType<RemoteVariableModel>()
                .Select(model => model).ToDictionary(variable => variable.UniqueId));
    }
    
    public RemoteVariableModel Load(Guid variableUniqueId, Guid deviceUniqueId)
    {
        if (!_variableModels.TryGetValue(deviceUniqueId, out var remoteVariableModels))
        {
            return null;
        }
        if (!remoteVariableModels.TryGetValue(variableUniqueId, out var remoteVariableModel))
        {
            return null;
        }
        
        return remoteVariableModel;
    }
    
    public RemoteVariableModel LoadByVariableModelUniqueIdOnly(Guid variableUniqueId)
    {
        // Devices are searched in dictionary order and the first one holding the variable id wins;
        // null if none does.
        return _variableModels.Select(item => item.Value).Select(item =>
        {
            if (!item.TryGetValue(variableUniqueId, out var remoteVariableModel))
            {
                return null;
            }

            return remoteVariableModel;
        }).FirstOrDefault(item => item != null);
    }

    public void Store(RemoteVariableModel model, Guid deviceUniqueId)
    {
        if (!_variableModels.TryGetValue(deviceUniqueId, out var variableDeviceModel))
        {
            // An unknown device gets a new inner map holding just this model.
            _variableModels.Add(deviceUniqueId, new() { { model.UniqueId, model } });
            return;
        }
        // Dictionary.Add throws ArgumentException if the device already has a variable with this
        // id.
        variableDeviceModel.Add(model.UniqueId, model);
    }
    
    public void RemoveByUniqueId(Guid variableUniqueId, Guid deviceUniqueId)
    {
        if (_variableModels.TryGetValue(deviceUniqueId, out var value))
        {
            value.Remove(variableUniqueId);
        }
    }
    
    public IEnumerable<RemoteVariableModel> LoadAll(Guid deviceUniqueId)
    {
        if (!_variableModels.TryGetValue(deviceUniqueId, out var remoteVariableModels)) 
            return Enumerable.Empty<RemoteVariableModel>();
        
        // The live value collection is returned, so later Store or Remove calls show up in it, and
        // changing it during enumeration throws.
        var collection = remoteVariableModels.Values;
        
        return collection;
    }
}

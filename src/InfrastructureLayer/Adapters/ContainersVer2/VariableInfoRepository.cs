/*
 * Adapter that exposes the domain variable repository through the containers interface. It returns
 * the full list, filters it by runtime type, or finds a variable by its location in a program.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using Owen.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

public sealed class VariableInfoRepository : IVariableInfoRepository
{
    private readonly DomainLayer.IVariableInfoRepository _variableInfoRepo;

    public VariableInfoRepository(DomainLayer.IVariableInfoRepository variableInfoRepo)
    {
        _variableInfoRepo = variableInfoRepo;
    }


    public IEnumerable<BaseAdditionalVariable> GetAdditionalVariables()
    {
        return _variableInfoRepo.GetAll().OfType<BaseAdditionalVariable>();
    }

    public IEnumerable<Helper.RemoteNetworkVariableInfo> GetRemoteNetworkVariables()
    {
        return _variableInfoRepo.GetAll().OfType<Helper.RemoteNetworkVariableInfo>();
    }

    public BaseVariableInfo GetByUniqueId(Guid uniqueId)
    {
        return _variableInfoRepo.GetByUniqueId(uniqueId);
    }

    public BaseVariableInfo GetByRealVariableLocation(VariableLocation location, ProgramCode program)
    {
        // The null check comes first because location.Equals is called on it for every item.
        _ = location ?? throw new ArgumentNullException(nameof(location));

        // Each call scans all variables in order, building the location of each one's real
        // variable in the given program. It returns the first one equal to location, or null when
        // none matches.
        return _variableInfoRepo.GetAll().FirstOrDefault(item => location.Equals(CreateVariableLocation(item, program)));
    }

    public IEnumerable<BaseVariableInfo> GetAll()
    {
        return _variableInfoRepo.GetAll();
    }

    /// <summary>
    /// Returns null when the variable has no real variable in this program, so such items are
    /// compared against null.
    /// </summary>
    private static VariableLocation CreateVariableLocation(BaseVariableInfo variableInfo, ProgramCode program)
    {
        var variable = variableInfo.GetRealVariable(program);

        if (variable != null)
        {
            return VariableLocation.FromVariable(variable);
        }

        return null;
    }
}

using Owen.Compiling;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// For a remote variable that the master reads from another device (a read function is set), adds an additional
/// input variable that the master container fills, copies it into the variable at the program begin and marks the
/// variable compiled.
/// </summary>
public sealed class GenerateAdditionalInputOfRemoteVariable : IGenerateAdditionalLogicElementsService
{
    private readonly IAdditionalVariableRepository _additionalVariableRepository;
    private readonly ICompilingVariableInfoRepository _compilingVariableRepository;
    private readonly ISpecification<RemoteNetworkVariableInfo> _specification = new ReadFromVariableByModbusSpecification();

    public GenerateAdditionalInputOfRemoteVariable(
        IAdditionalVariableRepository additionalVariableRepository,
        ICompilingVariableInfoRepository compilingVariableRepository)
    {
        _additionalVariableRepository = additionalVariableRepository;
        _compilingVariableRepository = compilingVariableRepository;
    }

    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        if (!(variableInfo is RemoteNetworkVariableInfo remoteVariable) || !_specification.IsSatisfied(remoteVariable))
        {
            yield break;
        }

        var additionalVariable = AdditionalInputVariable.FromRemoteVariable(remoteVariable);
        _additionalVariableRepository.Store(additionalVariable);

        var element = new ElementThatCopyBetweenVariableDescriptors(additionalVariable, remoteVariable, additionalVariable);
        data.AddElementToProgramBegin(element);
        _compilingVariableRepository.Store(remoteVariable, element);
        yield return element;
    }
}

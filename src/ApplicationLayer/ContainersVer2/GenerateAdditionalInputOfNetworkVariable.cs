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
/// For a network variable that can be written from outside (an editable parameter or a writing screen), adds an
/// additional network input variable on its register, copies it into the variable at the program begin and marks
/// the variable compiled.
/// </summary>
public sealed class GenerateAdditionalInputOfNetworkVariable : IGenerateAdditionalLogicElementsService
{
    private readonly IAdditionalVariableRepository _additionalVariableRepository;
    private readonly IDetermineAdditionalVariableTypeService _determineAdditionalVariableType;
    private readonly ICompilingVariableInfoRepository _compilingVariableRepository;
    private readonly ISpecification<BaseVariableInfo> _specification;

    public GenerateAdditionalInputOfNetworkVariable(
        IAdditionalVariableRepository additionalVariableRepository,
        IDetermineAdditionalVariableTypeService determineAdditionalVariableType,
        ICompilingVariableInfoRepository compilingVariableRepository,
        IMappingParameterRepository mappingParameterRepository)
    {
        _additionalVariableRepository = additionalVariableRepository;
        _determineAdditionalVariableType = determineAdditionalVariableType;
        _compilingVariableRepository = compilingVariableRepository;
        _specification = new AdditionalInputOfNetworkVariableSpecification(mappingParameterRepository);
    }

    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        if (!_specification.IsSatisfied(variableInfo))
        {
            yield break;
        }

        var networkVariable = (NetworkVariableInfo)variableInfo;
        // A container that writes the variable decides the type; otherwise the variable's own type is kept.
        var containerReference = networkVariable.GetReferences().OfType<VariableReferenceFromContainer>().FirstOrDefault(item => item.ReferenceAction == ReferenceAction.Write);
        var variableType = containerReference != null
            ? _determineAdditionalVariableType.GetByReferenceFromContainer(containerReference)
            : networkVariable.TypeVariable;

        var additionalVariable = new AdditionalNetworkInputVariable(networkVariable, variableType);
        _additionalVariableRepository.Store(additionalVariable);

        var element = new ElementThatCopyBetweenVariableDescriptors(additionalVariable, networkVariable, additionalVariable);
        data.AddElementToProgramBegin(element);
        _compilingVariableRepository.Store(networkVariable, element);
        yield return element;
    }
}

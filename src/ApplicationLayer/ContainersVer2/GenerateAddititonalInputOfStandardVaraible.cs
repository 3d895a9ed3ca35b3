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
/// For a standard variable that a container, a screen or the master writes, adds an additional input variable
/// that the container fills, and copies it into the variable at the program begin.
/// </summary>
public sealed class GenerateAddititonalInputOfStandardVaraible : IGenerateAdditionalLogicElementsService
{
    private readonly IAdditionalVariableRepository _additionalVariableRepository;
    private readonly IDetermineAdditionalVariableTypeService _determineAdditionalVariableType;
    private readonly ISpecification<BaseVariableInfo> _specification = new AdditionalInputOfStandardVariableSpecification();

    public GenerateAddititonalInputOfStandardVaraible(
        IAdditionalVariableRepository additionalVariableRepository,
        IDetermineAdditionalVariableTypeService determineAdditionalVariableType)
    {
        _additionalVariableRepository = additionalVariableRepository;
        _determineAdditionalVariableType = determineAdditionalVariableType;
    }

    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        if (!_specification.IsSatisfied(variableInfo))
        {
            yield break;
        }

        var variable = (VariableInfo)variableInfo;
        // The container parameter decides the type of the additional variable; with no container
        // reference the variable keeps its own type.
        var containerReferences = variable.GetReferences().OfType<VariableReferenceFromContainer>().ToList();
        var containerReference = containerReferences.FirstOrDefault(item => item.ReferenceAction == ReferenceAction.Write) ?? containerReferences.FirstOrDefault();
        var variableType = containerReference != null
            ? _determineAdditionalVariableType.GetByReferenceFromContainer(containerReference)
            : variable.TypeVariable;

        var additionalVariable = AdditionalInputVariable.FromStandardVariable(variable, variableType);
        _additionalVariableRepository.Store(additionalVariable);

        var element = new ElementThatCopyBetweenVariableDescriptors(additionalVariable, variable, additionalVariable);
        data.AddElementToProgramBegin(element);
        yield return element;
    }
}

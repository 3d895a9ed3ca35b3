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
/// For a standard variable that screens only read, adds an additional output variable and copies the
/// variable into it at the program end, so the container reads the value of the finished cycle.
/// </summary>
public sealed class GenerateAddititonalOutputOfStandardVaraible : IGenerateAdditionalLogicElementsService
{
    private readonly IAdditionalVariableRepository _additionalVariableRepository;
    private readonly ISpecification<BaseVariableInfo> _specification = new AdditionalOutputOfStandardVariableSpecification();

    public GenerateAddititonalOutputOfStandardVaraible(IAdditionalVariableRepository additionalVariableRepository)
    {
        _additionalVariableRepository = additionalVariableRepository;
    }

    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        if (!_specification.IsSatisfied(variableInfo))
        {
            yield break;
        }

        var variable = (VariableInfo)variableInfo;
        var additionalVariable = AdditionalOutputVariable.FromStandardVariable(variable);
        _additionalVariableRepository.Store(additionalVariable);

        var element = new ElementThatCopyBetweenVariableDescriptors(variable, additionalVariable, additionalVariable);
        data.AddElementToProgramEnd(element);
        yield return element;
    }
}

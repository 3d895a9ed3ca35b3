/*
 * Generation step that runs per variable during compilation and yields at most one element. When
 * the specification built over the mapping parameter repository accepts the variable, it stores a
 * new additional network output variable of the same type, appends an element at the program end
 * that copies the variable into it, and records that element against the source variable in the
 * compiling-variable repository. A rejected variable yields nothing and changes nothing.
 */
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
/// For a network variable whose parameter is read-only outside, adds an additional network output variable on its
/// register, copies the variable into it at the program end and marks the variable compiled.
/// </summary>
public sealed class GenerateAdditionalOutputOfNetworkVariable : IGenerateAdditionalLogicElementsService
{
    private readonly IAdditionalVariableRepository _additionalVariableRepository;
    private readonly ICompilingVariableInfoRepository _compilingVariableRepository;
    private readonly ISpecification<BaseVariableInfo> _specification;

    public GenerateAdditionalOutputOfNetworkVariable(
        IAdditionalVariableRepository additionalVariableRepository,
        ICompilingVariableInfoRepository compilingVariableRepository,
        IMappingParameterRepository mappingParameterRepository)
    {
        _additionalVariableRepository = additionalVariableRepository;
        _compilingVariableRepository = compilingVariableRepository;
        // The specification is built here from the mapping repository, so that repository's state
        // decides which variables qualify.
        _specification = new AdditionalOutputOfNetworkVariableSpecification(mappingParameterRepository);
    }

    /// <summary>
    /// Iterator method: nothing is stored or added to the program until the result is enumerated,
    /// so a caller that never enumerates it causes no side effects.
    /// </summary>
    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        if (!_specification.IsSatisfied(variableInfo))
        {
            yield break;
        }

        // Precondition: the specification accepts only NetworkVariableInfo instances; any other
        // accepted type would throw InvalidCastException here.
        var networkVariable = (NetworkVariableInfo)variableInfo;
        var additionalVariable = new AdditionalNetworkOutputVariable(networkVariable, networkVariable.TypeVariable);
        _additionalVariableRepository.Store(additionalVariable);

        var element = new ElementThatCopyBetweenVariableDescriptors(networkVariable, additionalVariable, additionalVariable);
        data.AddElementToProgramEnd(element);
        _compilingVariableRepository.Store(networkVariable, element);
        yield return element;
    }
}

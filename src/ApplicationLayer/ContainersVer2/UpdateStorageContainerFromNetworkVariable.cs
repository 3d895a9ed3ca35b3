/*
 * Generates, at compile time, an extra logic element that copies a network-written variable into
 * its storage container. It first raises a warning-class CompilerException when the variable is
 * written both externally and from a document. It then checks a specification built from the
 * mapping parameter repository. When that specification holds, it creates the update element from
 * the variable's ElementNetWriting, appends it to the program end and yields it. It yields at most
 * one element.
 */
using Owen.Compiling;
using Owen.ExternalInterfaces.InternalVisualization;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Dom;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public sealed class UpdateStorageContainerFromNetworkVariable : IGenerateAdditionalLogicElementsService
{
    private readonly IAdditionalVariableRepository _inputVariableRepository;
    private readonly ISpecification<BaseVariableInfo> _useSaveCsBlockSpecification;

    public UpdateStorageContainerFromNetworkVariable(
        IAdditionalVariableRepository inputVariableRepository,
        IMappingParameterRepository mappingParameterRepository)
    {
        _inputVariableRepository = inputVariableRepository;
        _useSaveCsBlockSpecification = new UpdateStorageContainerFromNetworkVariableSpecification(mappingParameterRepository);
    }

    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        // Generate is an iterator, so none of these checks run, and no exception is thrown, until
        // the caller enumerates the result.
        List<BaseReferenceToVariableDescriptor> references = variableInfo.GetReferences().ToList();
        VariableReferenceFromDocument writingReference = references.OfType<VariableReferenceFromDocument>().FirstOrDefault(item => item.ReferenceAction == ReferenceAction.Write);
        // Both conditions must hold together: an external write and a document write. The
        // exception points at the first document write element found.
        if (references.Any(item => item.IsExternal() && item.ReferenceAction == ReferenceAction.Write) && writingReference != null)
        {
            throw new CompilerException(Resources.VariableValueWillBeRewritten, new List<INNode>() {writingReference.Element}, ClassError.Warning);
        }

        if (!_useSaveCsBlockSpecification.IsSatisfied(variableInfo))
        {
            // When the specification is not met, the sequence is empty and the program is left
            // unchanged.
            yield break;
        }

        // A variable that passes the specification must have an ElementNetWriting as its writer.
        // Any other writer type throws InvalidOperationException.
        ElementNetWriting element = variableInfo.WritingElement as ElementNetWriting ?? throw new InvalidOperationException();
        Element saveElement = element.CreateElementThatUpdateStorageContainer(variableInfo, data, _inputVariableRepository);
        // The element is added to the program end before it is yielded, so it is placed even if
        // the caller stops enumerating right after receiving it.
        data.AddElementToProgramEnd(saveElement);
        yield return saveElement;
    }
}

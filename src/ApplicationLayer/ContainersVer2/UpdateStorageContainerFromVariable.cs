/*
 * Generates, at compile time, an extra logic element that copies a variable stored by a store
 * block into its storage container. It first rejects variables written both externally and from a
 * document with a warning-class CompilerException. It then checks the shared specification
 * instance. When that holds, it builds the element from the variable's ElementVarSTORE, appends it
 * to the program end and yields it. It yields at most one element.
 */
using Owen.Compiling;
using Owen.ExternalInterfaces.InternalVisualization;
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

public sealed class UpdateStorageContainerFromVariable : IGenerateAdditionalLogicElementsService
{
    private readonly IAdditionalVariableRepository _inputVariableRepository;

    public UpdateStorageContainerFromVariable(
        IAdditionalVariableRepository inputVariableRepository)
    {
        _inputVariableRepository = inputVariableRepository;
    }

    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        // Because Generate is an iterator, this check and the exception below run only once the
        // result is enumerated.
        List<BaseReferenceToVariableDescriptor> references = variableInfo.GetReferences().ToList();
        VariableReferenceFromDocument writingReference = references.OfType<VariableReferenceFromDocument>().FirstOrDefault(item => item.ReferenceAction == ReferenceAction.Write);
        if (references.Any(item => item.IsExternal() && item.ReferenceAction == ReferenceAction.Write) && writingReference != null)
        {
            throw new CompilerException(Resources.VariableValueWillBeRewritten, new List<INNode>() {writingReference.Element}, ClassError.Warning);
        }

        // Unlike the network variant, the specification used here is a shared singleton and takes
        // no repository.
        if (!UpdateStorageContainerFromVariableSpecification.Instance.IsSatisfied(variableInfo))
        {
            yield break;
        }

        // A variable that passes the specification must be written by an ElementVarSTORE. Any
        // other writer throws InvalidOperationException.
        ElementVarSTORE element = variableInfo.WritingElement as ElementVarSTORE ?? throw new InvalidOperationException();
        Element saveElement = element.CreateElementThatUpdateStorageContainer(variableInfo, data, _inputVariableRepository);
        // Appending to the program end happens before the element is handed to the caller.
        data.AddElementToProgramEnd(saveElement);
        yield return saveElement;
    }
}

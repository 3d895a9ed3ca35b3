/*
 * Picks which of the given diagram nodes can be inserted. It keeps nodes that are not of an
 * excluded kind, then drops function blocks whose type name is not allowed and variables that have
 * a service variable descriptor. Finally it adds the load-FB nodes of the drawing whose referenced
 * element is among the given nodes.
 */
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.Dom;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.DomainLayer.Services;

/// <summary>
/// Генерирует коллекцию элементов ФБ, поддерживаемых типов для вставки
/// </summary>
public sealed class GetInsertableNodesService
{
    /// <summary>
    /// Возвращает коллекцию типов элементов ФБ, поддерживаемых вставкой, в зависимости от типов ts и
    /// признаков элементов из TC
    /// </summary>
    /// <param name="elementBlockTypeNames">Контекст типов вставляемых элементов</param>
    /// <param name="nodes">Коллекция элементов ФБ</param>
    /// <param name="drawingDocument">чертеж содержащий связи</param>
    /// <returns>Возвращает коллекцию элементов ФБ подходящих по типу для вставки</returns>
    public NNodeList GetByTypes(IEnumerable<string> elementBlockTypeNames, IEnumerable<INNode> nodes, NDrawingDocument drawingDocument)
    {
        // The input is materialized once because it is scanned both here and by
        // GetValidFbElements.
        var nodesList = nodes.ToList();
        var availableElements = nodesList.Where(IsPastingToMacro).ToList();
        
        // Contains is checked for each block, so an empty name list removes every ElementBlock.
        List<ElementBlock> elementBlocks = availableElements.OfType<ElementBlock>().Where(b => !elementBlockTypeNames.Contains(b.NameType)).ToList();
        foreach (var item in elementBlocks)
            availableElements.Remove(item);

        List<ElementVariable> wrongElements = availableElements.OfType<ElementVariable>()
            .Where(v =>
            {
                IVariableDescriptor[] variableDescriptors = v.GetVariableDescriptors().ToArray();
                // A variable is dropped if even one of its descriptors is a ServiceVariableInfo.
                return variableDescriptors.Any(d => d is ServiceVariableInfo);
            }).ToList();
        
        foreach (var item in wrongElements)
            availableElements.Remove(item);

        List<INNode> elementLoadFb = GetValidFbElements(nodesList, drawingDocument).ToList();
        // IsPastingToMacro filtered load-FB nodes out above, so they come back only through this
        // list and cannot appear twice.
        availableElements.AddRange(elementLoadFb);
        
        return new NNodeList(availableElements);
    }

    private static IEnumerable<INNode> GetValidFbElements(ICollection<INNode> nodes, NDrawingDocument drawingDocument)
    {
        // Scans the drawing's active layer rather than the given nodes. It throws
        // InvalidOperationException when a load-FB node's Property is not a PropertyElementLoadFB.
        foreach (var item in drawingDocument.ActiveLayer.Nodes.OfType<ElementLoadFB>())
        {
            var elementLoadFb = item.Property as ElementLoadFB.PropertyElementLoadFB;
            if (elementLoadFb == null)
                throw new System.InvalidOperationException("PropertyElementLoadFB");

            Element? element = elementLoadFb.ReferenceToElement;
            if (element != null && nodes.Contains(element))
                yield return item;
        }
    }

    private static bool IsPastingToMacro(INNode node)
    {
        // Net readings, inputs, outputs, routable connectors, load-FB nodes and ST functions are
        // rejected; any other node is kept.
        return node switch
        {
            ElementNetReading _ => false,
            BaseElementInput _ => false,
            BaseElementOutput _ => false,
            NRoutableConnector _ => false,
            ElementLoadFB _ => false,
            StFunctionElement _ => false,
            _ => true
        };
    }
}

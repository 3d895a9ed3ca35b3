/*
 * Measures how much of the Modbus master container's input and output buffers its variables
 * already occupy. Each variable node in NODE_KAT is paired with its address and its property node.
 * The pairs are sorted by address and split by direction, and for each direction the used size is
 * the address of the last pair plus the size of its type. A missing container gives (0, 0).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

internal sealed class DetermineBusyInputAndOutputAreasOfMasterContainer
{
    public (int inputBusyArea, int outputBusyArea) GetBusyAreas(IContainerRepository containerRepository)
    {
        var container = containerRepository.LoadContainersBySpecification(MasterModbusContainerSpecification.Instance)
                                           .SingleOrDefault();

        if(Equals(container, default))
        {
            return (0, 0);
        }

        // SingleOrDefault throws when there are several catalogs or several NODE_KAT sections, and
        // null means that one of them is missing.
        var variableCatalog = container.GetNodeCatalogs().SingleOrDefault()?.Children.GetNodes("NODE_KAT").SingleOrDefault()?.Children;

        if(variableCatalog is null)
        {
            throw new InvalidOperationException();
        }

        var properties = container.GetPropertiesSections().SingleOrDefault()?.Children;

        if(properties is null)
        {
            throw new InvalidOperationException();
        }

        // Sorting before grouping keeps each group in ascending address order, so LastOrDefault
        // below picks the highest address of each direction.
        var grouped = variableCatalog.Select(item => (GetNodeAddress(item), GetPropertyNode(item, properties)))
                                     .OrderBy(item => item.Item1)
                                     .GroupBy(item => PropertySection.IsInputParameter(item.Item2))
                                     .ToDictionary(item => item.Key);

        // A direction with no variables yields the default tuple, which GetSize maps to 0.
        var parameterDescriptorInputNode = grouped.TryGetValue(true, out var inputNodes) ? inputNodes.LastOrDefault() : default;
        var inputBusyArea = GetSize(parameterDescriptorInputNode);

        var parameterDescriptorOutputNode = grouped.TryGetValue(false, out var outputNodes) ? outputNodes.LastOrDefault() : default;
        var outputBusyArea = GetSize(parameterDescriptorOutputNode);


        return (inputBusyArea, outputBusyArea);
    }

    /// <summary>
    /// Извлекает размер параметра
    /// </summary>
    /// <param name="pair"> Кортеж в котором содержится: key - адрес параметра; input - узел описывающий свойство </param>
    /// <returns></returns>
    private static int GetSize((int key, DescriptionItem input) pair)
    {
        var (key, input) = pair;
        
        // Only the default tuple, meaning address 0 with no property node, counts as empty; a real
        // variable at address 0 still adds its size.
        if(key == 0 && Equals(input, default))
        {
            return 0;
        }
        
        // For example, a last input at address 8 whose property describes a 4-byte type gives 12
        // busy bytes.
        return pair.key + ParameterType.SizeOf(PropertySection.GetParameterType(pair.input),
                                               PropertySection.GetParameterTypeSize(pair.input).ParseWithHexRecognitionAsInt()
                                              );
    }

    private static int GetNodeAddress(DescriptionItem node) => node.GetPropertyAttribute("VALUE").ParseWithHexRecognitionAsInt();

    private static DescriptionItem GetPropertyNode(DescriptionItem node,
                                                   IEnumerable<DescriptionItem>
                                                       propertyNodes)
    {
        var propertyValue = node.GetPropertyValue("PROPERTY");

        // The node's PROPERTY value is compared exactly, using the invariant culture, with each
        // property's opening attributes; no match gives null.
        return propertyNodes.FirstOrDefault(item => string.Equals(item.OpeningAttributes, propertyValue,
                                                                  StringComparison.InvariantCulture));
    }
}

/*
 * Fills in a variable-describing node from the parameter descriptor that a container reference
 * points to, and returns an updated copy of the node.
 */
using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using Owen.DeviceContainersVer2;

// ReSharper disable once CheckNamespace
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public sealed class UpdateNodeThatDescribeVariableService : IUpdateNodeThatDescribeVariableService
{
    private readonly IContainerRepository _containerRepository;
    private readonly IFindParameterDescriptorService _findParameterDescriptorService;

    public UpdateNodeThatDescribeVariableService(IContainerRepository containerRepository,
        IFindParameterDescriptorService findParameterDescriptorService)
    {
        _containerRepository = containerRepository;
        _findParameterDescriptorService = findParameterDescriptorService;
    }
    
    public NodeThatDescribeVariable UpdateByReferenceFromContainer(NodeThatDescribeVariable node,
        VariableReferenceFromContainer reference)
    {
        var parameterId = reference.Parameter.ParameterUniqueId;
        // The container is loaded by the reference's container name. The descriptor is then looked
        // up by the parameter's unique id, as a string, within that container's descriptor
        // sections.
        var container = _containerRepository.LoadContainerByName(reference.Parameter.ContainerName);
        var descriptor = _findParameterDescriptorService.FindByParameterId(parameterId.ToString(),
            container.GetDescriptorsSections());

        // An unknown parameter id is an error here; the node is not returned unchanged.
        if(descriptor == null)
            throw new InvalidOperationException();

        // The descriptor's default only fills a gap, so a default already defined on the node is
        // kept. Each `with` builds a new record, so the caller's node is not modified.
        if (descriptor.GetDefaultValue() is { } defaultValue && !node.IsDefaultValueDefined())
        {
            node = node with { DefaultValue = defaultValue };
        }
            
        // Unlike the default, the minimum and maximum always overwrite the node's values when the
        // descriptor supplies them. A null from the descriptor leaves the old limit.
        if (descriptor.GetMinimumValue() is { } minimumValue)
        {
            node = node with { MinValue = minimumValue } ;
        }
            
        if (descriptor.GetMaximumValue() is { } maximumValue)
        {
            node = node with { MaxValue = maximumValue };
        }

        return node;
    }
}

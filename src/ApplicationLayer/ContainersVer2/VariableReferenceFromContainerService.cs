/*
 * Adds, removes and renames references that tie a variable descriptor, found by unique id through
 * the variable manager, to a container parameter. Read and write additions share AddReference and
 * differ only in the ReferenceAction they pass. Every public method throws
 * InvalidOperationException with the VariableNotFound resource when the descriptor is unknown.
 * Each raises ProjectModifiedEvent only after its change has succeeded, so a call that throws does
 * not mark the project as modified.
 */
using System;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using Owen.ExternalInterfaces.DomainEvents;
using Owen.General;
using Owen.ProgrammableRelay;

// ReSharper disable once CheckNamespace
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public sealed class VariableReferenceFromContainerService : IVariableReferenceFromContainerService
{
    private readonly IGenerateContainerNameService _instanceNameGenerator;
    private readonly IGenerateContainerParameterPathService _parameterPathGenerator;
    private readonly IVariableManager _variableManager;
    private readonly FindVariableReferenceService _findVariableReferenceService;

    /// <summary>
    /// The constructor is internal, so the service is built inside this assembly, which supplies
    /// the name and path generators handed to every new reference.
    /// </summary>
    internal VariableReferenceFromContainerService(IGenerateContainerNameService instanceNameGenerator,
        IGenerateContainerParameterPathService parameterPathGenerator,
        IVariableManager variableManager,
        FindVariableReferenceService findVariableReferenceService)
    {
        _instanceNameGenerator = instanceNameGenerator;
        _parameterPathGenerator = parameterPathGenerator;
        _variableManager = variableManager;
        _findVariableReferenceService = findVariableReferenceService;
    }
    
    public void AddReadingReferenceToVariable(Guid variableDescriptorUniqueId,
        ParameterThatLinkedWithVariable parameter,
        int parameterTypeSize,
        Guid deviceInstanceUId)
    {
        // The event is raised only after AddReference returns, so an exception inside it skips the
        // event.
        AddReference(ReferenceAction.Read,
            variableDescriptorUniqueId,
            parameter,
            parameterTypeSize,
            deviceInstanceUId);
        
        DomainEvents.Raise(new ProjectModifiedEvent());
    }
    
    public void AddWritingReferenceToVariable(Guid variableDescriptorUniqueId,
        ParameterThatLinkedWithVariable parameter,
        int parameterTypeSize,
        Guid deviceInstanceUId)
    {
        // Same as the read case, but with ReferenceAction.Write.
        AddReference(ReferenceAction.Write,
            variableDescriptorUniqueId,
            parameter,
            parameterTypeSize,
            deviceInstanceUId);
        
        DomainEvents.Raise(new ProjectModifiedEvent());
    }

    public void RemoveVariableReference(Guid variableDescriptorUniqueId, int parameterUniqueId)
    {
        var variableDescriptor = _variableManager.GetVariableDescriptor(variableDescriptorUniqueId);

        if(variableDescriptor == null)
            throw new InvalidOperationException(Resources.VariableNotFound);

        // The reference is looked up among this descriptor's own references by parameter id and
        // then removed from the same descriptor.
        var reference = _findVariableReferenceService.FindByParameterId(parameterUniqueId, variableDescriptor);
        variableDescriptor.RemoveVariableReference(reference);

        DomainEvents.Raise(new ProjectModifiedEvent());
    }

    public void ChangeParameterName(string parameterName, Guid variableDescriptorUniqueId,
        int parameterUniqueId)
    {
        var variableDescriptor = _variableManager.GetVariableDescriptor(variableDescriptorUniqueId);

        if(variableDescriptor == null)
            throw new InvalidOperationException(Resources.VariableNotFound);
        
        // The rename is applied to the reference object returned by the lookup, with no further
        // call on the descriptor.
        _findVariableReferenceService.FindByParameterId(parameterUniqueId, variableDescriptor)
            .ChangeParameterName(parameterName);

        DomainEvents.Raise(new ProjectModifiedEvent());
    }
    
    private void AddReference(ReferenceAction referenceAction, Guid variableDescriptorUniqueId, 
        ParameterThatLinkedWithVariable parameter, int parameterTypeSize, Guid deviceInstanceUId)
    {
        // The reference is built before the descriptor is looked up, so it is created even when
        // that lookup then throws. It receives both generators and the parameter type size.
        var reference = new VariableReferenceFromContainer(
            parameter,
            deviceInstanceUId,
            referenceAction,
            _instanceNameGenerator,
            _parameterPathGenerator,
            parameterTypeSize);

        var variableDescriptor = _variableManager.GetVariableDescriptor(variableDescriptorUniqueId);

        if(variableDescriptor == null)
            throw new InvalidOperationException(Resources.VariableNotFound);

        variableDescriptor.AddVariableReference(reference);
    }
}

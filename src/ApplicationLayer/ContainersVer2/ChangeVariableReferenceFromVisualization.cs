/*
 * Adds, removes and edits links from visualization elements to variables held by the variable
 * manager. Adding checks the variable against specifications. It then either attaches the
 * reference or publishes an event explaining why linking is impossible. Changing a reference's
 * action also flags the user program for an update.
 */
using CommandProcessor;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Properties;
using ProgramRelayFbd.Messages.Events;
using System;
using System.Linq;
using Owen.General;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public class ChangeVariableReferenceFromVisualization : IChangeVariableReferenceFromVisualization
{
    private readonly IEventAggregator _eventAggregator;
    private readonly IUpdateUserProgramService _updateUserProgramService;
    private readonly IVariableManager _variableManager;

    /// <summary>
    /// Only updateUserProgramService is null-checked; the other dependencies are stored as given.
    /// </summary>
    internal ChangeVariableReferenceFromVisualization(IVariableManager variableManager,
        IEventAggregator eventAggregator,
        IUpdateUserProgramService updateUserProgramService)
    {
        _variableManager = variableManager;
        _eventAggregator = eventAggregator;
        _updateUserProgramService = updateUserProgramService ?? throw new ArgumentNullException(nameof(updateUserProgramService));
    }

    public void AddReference(Guid variableUId, VariableReferenceFromVisualization reference)
    {
        var variableInfo = _variableManager.GetVariableDescriptor(variableUId) as BaseVariableInfo ?? throw new InvalidOperationException();

        // Specifications and messages are paired by index, so both arrays must keep the same order
        // and length. The first unsatisfied specification chooses the message.
        ISpecification<BaseVariableInfo>[] specifications =
        [
            new FromVariableTypeCastSpecification(variableInfo.TypeVariable),
            NotRetainStandardVariableSpecification.Instance,
            new NotSpecification<BaseVariableInfo>(new VariableWithReferenceOfTypeSpecification<VariableReferenceFromContainer>())
        ];

        string[] messages =
        [
            null,
            Resources.BindToRetainVariableNotSupported,
            Resources.BindToVariableWithReferenceFromContainerNotSupported
        ];

        // When every specification holds, FirstOrDefault yields a default tuple, whose message is
        // null.
        var message = specifications.Select((item, index) => (specification: item, message: messages[index]))
            .FirstOrDefault(item => !item.specification.IsSatisfied(variableInfo)).message;

        if (message is not null)
        {
            // The reference is not attached, and the event carries the target id, the variable id
            // and the reason.
            _eventAggregator.Publish(new ImpossibilityOfVariableLinkingEvent(reference.TargetUniqueId, variableUId, message));
        }
        else
        {
            variableInfo.AddVariableReference(reference);
        }
    }

    public void RemoveReference(Guid variableUId, Guid targetUId)
    {
        // An unknown variable id is ignored rather than reported.
        _variableManager.GetVariableDescriptor(variableUId)?.RemoveExternalReference(targetUId);
    }

    public void ChangeReferencePath(string newPath, Guid targetUId)
    {
        // Searches the references of every variable. No match does nothing, while more than one
        // match for the target makes SingleOrDefault throw.
        _variableManager.GetVariables().SelectMany(item => item.GetReferences()).OfType<VariableReferenceFromVisualization>()
            .SingleOrDefault(item => item.EqualsTarget(targetUId))?.SetPath(newPath);
    }

    /// <summary>
    /// A missing variable or reference throws InvalidOperationException, and duplicate references
    /// make SingleOrDefault throw, so in those cases nothing changes.
    /// </summary>
    public void ChangeVariableReferenceAction(Guid variableUniqueId, ReferenceAction newAction, Guid targetUniqueId)
    {
        ((_variableManager.GetVariableDescriptor(variableUniqueId) ?? throw new InvalidOperationException()).GetReferences().OfType<VariableReferenceFromVisualization>()
            .SingleOrDefault(item => item.TargetUniqueId == targetUniqueId) ?? throw new InvalidOperationException()).ChangeAction(newAction);
        // Of this class's methods, only this one marks the user program as needing an update,
        // after the action has changed.
        _updateUserProgramService.SetNeedUpdateProgram();
    }
}

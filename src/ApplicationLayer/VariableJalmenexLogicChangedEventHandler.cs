using System.Linq;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// A variable of the project's program (the logic) changed its type: what follows is the service's.
/// Changes of variables of other documents (macros) are left alone.
/// </summary>
public sealed class VariableJalmenexLogicChangedEventHandler : IDomainEventHandler<VariableTypeChangedEvent>
{
    private readonly IVariableChangedEventService _variableChangedEventService;
    private readonly DrawingDocument _projectDocument;

    public VariableJalmenexLogicChangedEventHandler(FormPresenter presenter, IVariableChangedEventService variableChangedEventService,
        DrawingDocument projectDocument)
    {
        _variableChangedEventService = variableChangedEventService;
        _projectDocument = projectDocument;
    }

    public void Handle(VariableTypeChangedEvent @event)
    {
        if (_projectDocument.ManagerInfoVariables.GetVariables().Any(item => item.UniqueId == @event.VariableInfoGuid))
            _variableChangedEventService.VariableChanged();
    }
}

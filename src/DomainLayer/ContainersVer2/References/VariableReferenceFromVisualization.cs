using System;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

/// <summary>
/// Ссылка на переменную из элемента визуализации (экрана прибора): элемент показывает переменную, пишет в
/// неё или и то, и другое. The visualization module keeps the element, its path and the direction; the
/// program keeps the reference so that the variable counts the element among its users.
/// </summary>
public sealed class VariableReferenceFromVisualization : BaseReferenceToVariableDescriptor, IExternalReferenceToVariable
{
    private readonly string _visualizationContainerName;
    private string _path;

    /// <summary>Уникальный идентификатор элемента визуализации.</summary>
    public Guid TargetUniqueId { get; }

    public VariableReferenceFromVisualization(Guid targetUniqueId, string path, string visualizationContainerName,
        ReferenceAction referenceAction)
        : base(ReferenceToDocumentType.External, referenceAction)
    {
        TargetUniqueId = targetUniqueId;
        _path = path ?? throw new ArgumentNullException(nameof(path));
        _visualizationContainerName = visualizationContainerName ?? throw new ArgumentNullException(nameof(visualizationContainerName));
    }

    /// <summary>The element was moved or renamed on its screen.</summary>
    public void SetPath(string path)
    {
        _path = path ?? throw new ArgumentNullException(nameof(path));
    }

    /// <summary>The element now reads, writes or does both.</summary>
    public void ChangeAction(ReferenceAction referenceAction)
    {
        ReferenceAction = referenceAction;
    }

    /// <summary>
    /// The visualization module links its own container with the logic; the program builder leaves these
    /// references out when it links the containers, so none asks for a point here.
    /// </summary>
    public LinkPoint GetLinkPoint(IFindNodeIndexService findNodeIndexService, IContainerRepository containerRepository) =>
        throw new NotSupportedException();

    /// <summary>Tells the visualization that the element lost its variable.</summary>
    public override void OnRemovedFromVariable(Guid variableUniqueId)
    {
        base.OnRemovedFromVariable(variableUniqueId);
        DomainEvents.Raise(new VariableReferenceFromVisualizationRemovedEvent(TargetUniqueId, variableUniqueId));
    }

    public override void ClearReference()
    {
        DomainEvents.Raise(new VariableReferenceWasReseted(this));
    }

    public override string GetPath() => _visualizationContainerName + ParameterPath.Separator + _path;

    /// <summary>The target of a visualization reference is the unique id of its element.</summary>
    public override bool EqualsTarget(object target) => target is Guid targetUniqueId && targetUniqueId == TargetUniqueId;

    /// <summary>The element does not tell the type it shows, so the reference does not stop a change of type.</summary>
    public override bool CanChangeVariableType(VariableType newType) => true;

    public override bool Equals(object obj) =>
        obj is VariableReferenceFromVisualization other && other.TargetUniqueId == TargetUniqueId;

    public override int GetHashCode() => TargetUniqueId.GetHashCode();

    public override string ToString() =>
        $"[{nameof(TargetUniqueId)}={TargetUniqueId}, Path={_path}, {nameof(ReferenceAction)}={ReferenceAction}]";
}

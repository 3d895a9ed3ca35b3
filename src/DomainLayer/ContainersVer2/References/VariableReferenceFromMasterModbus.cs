using System;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

/// <summary>
/// Ссылка мастера Modbus на переменную проекта, которая служит командой для запроса удалённой переменной.
/// </summary>
public sealed class VariableReferenceFromMasterModbus : BaseReferenceToVariableDescriptor, IExternalReferenceToVariable,
    IExternalReferenceSerializable
{
    private readonly VariableAsCommandTarget _target;
    private readonly Guid _bindingVariableUId;

    public VariableReferenceFromMasterModbus(VariableAsCommandTarget target, Guid bindingVariableUId, ReferenceAction referenceAction)
        : base(ReferenceToDocumentType.External, referenceAction)
    {
        _target = target ?? throw new ArgumentNullException(nameof(target));
        _bindingVariableUId = bindingVariableUId;
    }

    /// <summary>
    /// A model that is no longer in the repository throws <see cref="InvalidOperationException"/>.
    /// </summary>
    public static VariableReferenceFromMasterModbus FromSnapshot(VariableReferenceFromMasterModbusSnapshot snapshot,
        IRemoteVariableModelRepository remoteVariableModelRepository)
    {
        var model = remoteVariableModelRepository.LoadByVariableModelUniqueIdOnly(snapshot.RemoteVariableModelUId)
                    ?? throw new InvalidOperationException();

        return new VariableReferenceFromMasterModbus(new VariableAsCommandTarget(model), snapshot.BindingVariableUId, snapshot.Action);
    }

    public object CreateSnapshot() =>
        new VariableReferenceFromMasterModbusSnapshot(_target.Model.UniqueId, _bindingVariableUId, ReferenceAction);

    /// <summary>
    /// The master reads its command variable through the node that the master container holds at the address of
    /// the variable (see the master requests), not through a link of the logic, so no point is asked for here.
    /// </summary>
    public LinkPoint GetLinkPoint(IFindNodeIndexService findNodeIndexService, IContainerRepository containerRepository) =>
        throw new NotSupportedException();

    /// <summary>Tells the master that its remote variable lost the variable used as its command.</summary>
    public override void OnRemovedFromVariable(Guid variableUniqueId)
    {
        base.OnRemovedFromVariable(variableUniqueId);
        DomainEvents.Raise(new VariableReferenceFromMasterRemovedEvent(_target.Model.UniqueId));
    }

    public override void ClearReference()
    {
        DomainEvents.Raise(new VariableReferenceWasReseted(this));
    }

    public override string GetPath() => _target.Model.Name;

    public override bool EqualsTarget(object target) => Equals(_target, target);

    /// <summary>A command is sent on any change of the variable, whatever its type.</summary>
    public override bool CanChangeVariableType(VariableType newType) => true;

    public override bool Equals(object obj) =>
        obj is VariableReferenceFromMasterModbus other && Equals(other._target, _target) && other._bindingVariableUId == _bindingVariableUId;

    public override int GetHashCode() => (_target.GetHashCode() * 397) ^ _bindingVariableUId.GetHashCode();

    public override string ToString() => $"[{_target}, Variable={_bindingVariableUId}, {nameof(ReferenceAction)}={ReferenceAction}]";
}

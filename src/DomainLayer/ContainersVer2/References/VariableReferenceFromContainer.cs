using System;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

/// <summary>
/// Ссылка на переменную из параметра контейнера устройства: параметр читает переменную (Read) или пишет в
/// неё (Write). The reference is external to the scheme; it knows its variable once it is added to one.
/// </summary>
public sealed class VariableReferenceFromContainer : BaseReferenceToVariableDescriptor, IExternalReferenceToVariable,
    IExternalReferenceSerializable
{
    private readonly IGenerateContainerNameService _instanceNameService;
    private readonly IGenerateContainerParameterPathService _parameterPathService;
    private Guid _bindingVariableUniqueId;

    /// <summary>Прилинкованный параметр.</summary>
    public ParameterThatLinkedWithVariable Parameter { get; private set; }

    /// <summary>Id экземпляра устройства, в контейнере которого находится параметр.</summary>
    public Guid DeviceInstanceId { get; }

    /// <summary>Размер типа параметра.</summary>
    public int ParameterTypeSize { get; }

    public VariableReferenceFromContainer(ParameterThatLinkedWithVariable parameter, Guid deviceInstanceId,
        ReferenceAction referenceAction, IGenerateContainerNameService instanceNameService,
        IGenerateContainerParameterPathService parameterPathService, int parameterTypeSize)
        : base(ReferenceToDocumentType.External, referenceAction)
    {
        Parameter = parameter ?? throw new ArgumentNullException(nameof(parameter));
        DeviceInstanceId = deviceInstanceId;
        _instanceNameService = instanceNameService ?? throw new ArgumentNullException(nameof(instanceNameService));
        _parameterPathService = parameterPathService ?? throw new ArgumentNullException(nameof(parameterPathService));
        ParameterTypeSize = parameterTypeSize;
    }

    /// <summary>
    /// Restores a reference of the first snapshot form, which holds only the parameter id: its path is read
    /// again from the container.
    /// </summary>
    public VariableReferenceFromContainer(VariableReferenceFromContainerSnapshot snapshot, ContainerDescriptor containerDescriptor,
        IGenerateContainerNameService instanceNameService, IGenerateContainerParameterPathService parameterPathService,
        int parameterTypeSize)
        : this(new ParameterThatLinkedWithVariable(
                ParameterPath.FromParameterLocation(new ParameterLocation(snapshot.ContainerName, snapshot.ParameterUniqueId), containerDescriptor),
                snapshot.ParameterUniqueId),
            snapshot.DeviceInstanceId, snapshot.ReferenceAction, instanceNameService, parameterPathService, parameterTypeSize)
    {
    }

    public static VariableReferenceFromContainer FromSnapshot(VariableReferenceFromContainerSnapshotVer2 snapshot,
        IGenerateContainerNameService instanceNameService, IGenerateContainerParameterPathService containerVariablePathService) =>
        new(ParameterThatLinkedWithVariable.FromSnapshot(snapshot.ParameterSnapshot), snapshot.DeviceInstanceId,
            snapshot.ReferenceAction, instanceNameService, containerVariablePathService, snapshot.ParameterTypeSize);

    public VariableReferenceFromContainerSnapshotVer2 CreateSnapshotVer2() =>
        new(DeviceInstanceId, _bindingVariableUniqueId, ParameterTypeSize, ReferenceAction, Parameter.CreateSnapshot());

    public object CreateSnapshot() => CreateSnapshotVer2();

    /// <summary>The user renamed the parameter in the device settings.</summary>
    public void ChangeParameterName(string name)
    {
        Parameter = Parameter.SetUserParameterName(name);
    }

    /// <summary>
    /// The node of the parameter in the container instance of the device.
    /// </summary>
    public LinkPoint GetLinkPoint(IFindNodeIndexService findNodeIndexService, IContainerRepository containerRepository)
    {
        var container = containerRepository.LoadContainerByName(Parameter.ContainerName);
        var nodeIndex = findNodeIndexService.FindByParameterId(Parameter.ParameterUniqueId.ToString(), container);

        return LinkPoint.AsContainerNodeWithIndex(
            _instanceNameService.GenerateByDeviceInstanceUId(DeviceInstanceId, Parameter.ContainerName), nodeIndex);
    }

    /// <summary>
    /// Once bound, the reference tells the containers which parameter of which container now uses the variable.
    /// </summary>
    public override void OnAddedToVariable(Guid variableUniqueId)
    {
        base.OnAddedToVariable(variableUniqueId);
        _bindingVariableUniqueId = variableUniqueId;
        DomainEvents.Raise(new VariableReferenceFromContainerCreatedEvent(Parameter.ContainerName,
            Parameter.ParameterUniqueId, ReferenceAction, variableUniqueId));
    }

    /// <summary>The variable drops the reference (see <see cref="VariableReferenceWasReseted"/>).</summary>
    public override void ClearReference()
    {
        DomainEvents.Raise(new VariableReferenceWasReseted(this));
    }

    public override string GetPath() =>
        _parameterPathService.GetInstancePath(DeviceInstanceId, Parameter.GetFullPath());

    /// <summary>The target of a container reference is the parameter id.</summary>
    public override bool EqualsTarget(object target) => target is int parameterId && parameterId == Parameter.ParameterUniqueId;

    /// <summary>The parameter has a fixed type, so the variable keeps the type the parameter was linked with.</summary>
    public override bool CanChangeVariableType(VariableType newType) => false;

    public override bool Equals(object obj) =>
        obj is VariableReferenceFromContainer other && other.DeviceInstanceId == DeviceInstanceId &&
        other.Parameter.ParameterUniqueId == Parameter.ParameterUniqueId && other.ReferenceAction == ReferenceAction;

    public override int GetHashCode()
    {
        unchecked
        {
            return (DeviceInstanceId.GetHashCode() * 397) ^ Parameter.ParameterUniqueId;
        }
    }

    public override string ToString() =>
        $"[{nameof(DeviceInstanceId)}={DeviceInstanceId}, {nameof(Parameter)}={Parameter}, {nameof(ReferenceAction)}={ReferenceAction}]";
}

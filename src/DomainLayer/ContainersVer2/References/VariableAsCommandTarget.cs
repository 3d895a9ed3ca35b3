using System.Collections.Generic;
using Owen.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

/// <summary>
/// The target of a reference from the Modbus master: the remote variable (its model) whose request is sent when
/// the variable used as its command changes. Two targets are equal when they name the same model.
/// </summary>
public sealed class VariableAsCommandTarget : ValueObject<VariableAsCommandTarget>
{
    public RemoteVariableModel Model { get; }

    public VariableAsCommandTarget(RemoteVariableModel model)
    {
        Model = model ?? throw new System.ArgumentNullException(nameof(model));
    }

    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return Model.UniqueId;
    }

    public override string ToString() => $"{nameof(VariableAsCommandTarget)} [Model={Model.UniqueId}]";
}

using System;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

/// <summary>
/// Снимок ссылки мастера Modbus на переменную: какая удалённая переменная (модель) ссылается на какую
/// переменную проекта и с каким действием.
/// </summary>
public sealed class VariableReferenceFromMasterModbusSnapshot
{
    public Guid RemoteVariableModelUId { get; }

    public Guid BindingVariableUId { get; }

    public ReferenceAction Action { get; }

    public VariableReferenceFromMasterModbusSnapshot(Guid remoteVariableModelUId, Guid bindingVariableUId, ReferenceAction action)
    {
        RemoteVariableModelUId = remoteVariableModelUId;
        BindingVariableUId = bindingVariableUId;
        Action = action;
    }
}

using System;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

/// <summary>
/// Maps the variables of a drawing to store models and back; a variable kind that a drawing does
/// not save (macro or additional variables) throws NotSupportedException naming its type.
/// </summary>
public sealed class VariableTranslator
{
  internal static BaseVariableStoreModel To(BaseVariableInfo variableInfo) => variableInfo switch
  {
    VariableInfo m => RamVariableStoreModel.From(m.CreateSnapshot()),
    NetworkVariableInfo m => NetworkVariableStoreModel.From(m.CreateSnapshot()),
    RemoteNetworkVariableInfo m => RemoteNetworkVariableStoreModel.From(m.CreateSnapshot()),
    ServiceVariableInfo m => ServiceVariableStoreModel.From(m.CreateSnapshot()),
    EmptyVariableInfo => new EmptyVariableStoreModel(),
    _ => throw new NotSupportedException(variableInfo.GetType().FullName)
  };

  /// <summary>
  /// The empty variable always loads as the one shared instance.
  /// </summary>
  internal static BaseVariableInfo From(BaseVariableStoreModel storeModel) => storeModel switch
  {
    RamVariableStoreModel m => new VariableInfo(m.CreateStandardVariableSnapshot()),
    NetworkVariableStoreModel m => new NetworkVariableInfo(m.CreateNetworkVariableSnapshot()),
    RemoteNetworkVariableStoreModel m => new RemoteNetworkVariableInfo(m.CreateRemoteVariableSnapshot()),
    ServiceVariableStoreModel m => new ServiceVariableInfo(m.CreateServiceVariableSnapshot()),
    EmptyVariableStoreModel => EmptyVariableInfo.Instance,
    _ => throw new NotSupportedException(storeModel.GetType().FullName)
  };
}

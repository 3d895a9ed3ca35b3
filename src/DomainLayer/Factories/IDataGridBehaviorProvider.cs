/*
 * Supplies grid behaviors for the RAM, network and remote variable pages. Each one may be null, as
 * the CanBeNull annotations mark, so callers must check the result.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Annotations;

namespace ProgramRelayFBD.DomainLayer.Factories;

public interface IDataGridBehaviorProvider
{
    [CanBeNull]
    DataGridBaseBehavior GetRamVariablesPageBehavior();

    [CanBeNull]
    NetworkDataGridBaseBehavior GetNetworkVariablesPageBehavior(IEnumerable<StorageDescription> storageDescriptions);

    [CanBeNull]
    DataGridBaseBehavior GetRemoteVariablesPageBehavior();
}

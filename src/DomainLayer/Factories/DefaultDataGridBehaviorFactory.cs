/*
 * Supplies unfiltered data grid behaviors through one shared instance: the RAM and remote pages
 * reuse the same default behavior object, while each network page call builds a new one over the
 * given storage descriptions.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Factories;

internal sealed class DefaultDataGridBehaviorFactory : IDataGridBehaviorProvider
{
	public static IDataGridBehaviorProvider Instance { get; } = new DefaultDataGridBehaviorFactory();

	private DefaultDataGridBehaviorFactory()
	{
	}

	public DataGridBaseBehavior GetRamVariablesPageBehavior()
	{
		return DataGridDefaultBehavior.Instance;
	}

	public NetworkDataGridBaseBehavior? GetNetworkVariablesPageBehavior(IEnumerable<StorageDescription> storageDescriptions)
	{
		return new NetworkDataGridDefaultBehavior(storageDescriptions);
	}

	public DataGridBaseBehavior GetRemoteVariablesPageBehavior()
	{
		return DataGridDefaultBehavior.Instance;
	}
}

/*
 * Supplies data grid behaviors that filter variables by a specification and a preferred variable
 * type, creating a new behavior object on every call.
 */
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Factories;

internal sealed class FilterDataGridBehaviorFactory : IDataGridBehaviorProvider
{
	private readonly VariableType _preferVariableType;

	private readonly ISpecification<BaseVariableInfo> _specification;

	public FilterDataGridBehaviorFactory(VariableType preferVariableType, ISpecification<BaseVariableInfo> specification)
	{
		_preferVariableType = preferVariableType;
		_specification = specification;
	}

	public DataGridBaseBehavior GetRamVariablesPageBehavior()
	{
		return new DataGridBehavior(_specification, _preferVariableType);
	}

	public NetworkDataGridBaseBehavior? GetNetworkVariablesPageBehavior(IEnumerable<StorageDescription> storageDescriptions)
	{
		// With no preferred type there is no network page behavior, so callers receive null here.
		if (_preferVariableType == VariableType.None)
		{
			return null;
		}
		return new NetworkDataGridBehavior(storageDescriptions, _specification, _preferVariableType);
	}

	public DataGridBaseBehavior GetRemoteVariablesPageBehavior()
	{
		return new RemoteDataGridBehavior(_specification, _preferVariableType);
	}
}

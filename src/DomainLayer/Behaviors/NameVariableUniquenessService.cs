/*
 * Finds variable names that clash within one owner. Check returns every variable sharing its name
 * with another variable of the same OwnerUniqueId. CheckName returns the variables in one document
 * that already use a given name, compared with current-culture rules.
 */
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.DomainLayer.Behaviors;

internal sealed class NameVariableUniquenessService : INameVariableUniquenessService
{
	private static readonly INameVariableUniquenessService _instance = new NameVariableUniquenessService();

	public static INameVariableUniquenessService Instance => _instance;
	private NameVariableUniquenessService()
	{
	}

	/// <summary>
	/// For example, owner A with names x, x and y yields both x entries, while y and equal names
	/// under different owners are not reported.
	/// </summary>
	public IEnumerable<BaseVariableInfo> Check(IEnumerable<BaseVariableInfo> variableInfos) =>
		variableInfos.GroupBy(item => item.OwnerUniqueId, item => item)
			.SelectMany(group => group.GroupBy(item => item.NameVariable, item => item).Where(item => item.Count() > 1))
			.SelectMany(item => item);

	public IEnumerable<BaseVariableInfo> CheckName(string name, Guid documentId,
		IEnumerable<BaseVariableInfo> variableInfos) => variableInfos.Where(item =>
		Equals(item.OwnerUniqueId, documentId) && string.Equals(name, item.NameVariable, StringComparison.CurrentCulture));
}

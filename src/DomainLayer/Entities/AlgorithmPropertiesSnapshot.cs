using Owen.General;

namespace ProgramRelayFBD.DomainLayer.Entities;

/// <summary>
/// Immutable copy of the algorithm properties. Equality compares group, number and version in that
/// order.
/// </summary>
public sealed class AlgorithmPropertiesSnapshot : ValueObject<AlgorithmPropertiesSnapshot>
{
	/// <summary>
	/// Группа
	/// </summary>
	public string Group { get; }

	/// <summary>
	/// Номер
	/// </summary>
	public string Number { get; }

	/// <summary>
	/// Версия
	/// </summary>
	public string Version { get; }

	public AlgorithmPropertiesSnapshot(string group, string number, string version)
	{
		Group = group;
		Number = number;
		Version = version;
	}

	/// <summary>
	/// Метод создает список свойств, используемых при определении равенства объектов
	/// </summary>
	protected override IEnumerable<object> GetEqualityAttributes()
	{
		yield return Group;
		yield return Number;
		yield return Version;
	}
}

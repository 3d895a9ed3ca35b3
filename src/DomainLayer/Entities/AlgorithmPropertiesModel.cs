/*
 * Holds an algorithm's group, number and version, copies them to and from an
 * AlgorithmPropertiesSnapshot, and exposes them as three string device parameters. The model has
 * no children and no parent, and it never reports itself as modified.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Entities;

public sealed class AlgorithmPropertiesModel : IModelInfo
{
	public string? Version { get; set; }

	public string? Number { get; set; }

	public string? Group { get; set; }

	public AlgorithmPropertiesModel()
	{
	}

	internal AlgorithmPropertiesModel(AlgorithmPropertiesSnapshot snapshot)
	{
		Group = snapshot.Group;
		Number = snapshot.Number;
		Version = snapshot.Version;
	}

	/// <inheritdoc cref="IModelInfo"/>
	public bool IsModified { get => false; set { } }

	public IModelInfo? ParentModelInfo => null;

	public INodeContainer? CreateNodeContainer(IModuleHost host) =>
		EmptNodeContainerFactory.Instance.CreateNodeContainer(this, host);

	public IList<IModelInfo> GetModelChildren() => Array.Empty<IModelInfo>();

	public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
	{
		// Empty or null values are sent as a single space. Group and number go to positions 1 and
		// 2 under "DEV", and version goes to position 1 under "VER".
		yield return new Parameter("DEV", typeof(string), 1, Resources.AlgorithmGroup, false)
			{ Value = string.IsNullOrEmpty(Group) ? " " : Group! };
		yield return new Parameter("DEV", typeof(string), 2, Resources.AlgorithmNumber, false)
			{ Value = string.IsNullOrEmpty(Number) ? " " : Number! };
		yield return new Parameter("VER", typeof(string), 1, Resources.AlgorithmVersion, false)
			{ Value = string.IsNullOrEmpty(Version) ? " " : Version! };
	}

	/// <summary>
	/// Arguments follow the snapshot constructor's order of group, number, version, which the
	/// snapshot constructor above reads back.
	/// </summary>
	internal AlgorithmPropertiesSnapshot CreateSnapshot() => new(Group, Number, Version);
}

/*
 * Immutable value object tying an archive parameter's unique id and path to an optional minimum
 * and maximum. Instances change only by building new ones: WithValidRange and FromSnapshot set the
 * range through init, and SetUserParameterName copies it. CreateSnapshot and FromSnapshot
 * round-trip all four values. Equality compares path, id, minimum and maximum together.
 */
using System.Collections.Generic;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	/// <summary>
	/// Прилинкованный параметр
	/// </summary>
	public sealed class ParameterThatLinkedWithVariable: ValueObject<ParameterThatLinkedWithVariable>
	{
		private readonly ParameterPath _path;

		public int ParameterUniqueId { get; }

		public string ContainerName => _path.ContainerName;

		/// <summary>
		/// Stays null when the plain constructor is used; only the factories and the renaming copy
		/// assign it.
		/// </summary>
		public string MinimumValue { get; private init; }

		public string MaximumValue { get; private init; }

		/// <summary>
		/// Создает прилинкованный параметр
		/// </summary>
		internal ParameterThatLinkedWithVariable(ParameterPath path, int parameterUniqueId)
		{
			this._path  = path;
			ParameterUniqueId = parameterUniqueId;
		}

		internal static ParameterThatLinkedWithVariable WithValidRange(ParameterPath path, int parameterUniqueId, string minimum, string maximum)
		{
			return new ParameterThatLinkedWithVariable(path, parameterUniqueId)
			{
				MinimumValue = minimum,
				MaximumValue = maximum
			};
		}

		/// <summary>
		/// Создает сущность <see cref="ParameterThatLinkedWithVariable" /> из снимка состояния <see cref="ParameterThatLinkedWithVariableSnapshot" />
		/// </summary>
		internal static ParameterThatLinkedWithVariable FromSnapshot(ParameterThatLinkedWithVariableSnapshot snapshot)
		{
			// The path is rebuilt from its own snapshot, mirroring CreateSnapshot.
			return new ParameterThatLinkedWithVariable(ParameterPath.FromSnapshot(snapshot.ParameterPath), snapshot.ParameterUniqueId)
			{
				MinimumValue = snapshot.MinimumValue,
				MaximumValue = snapshot.MaximumValue
			};
		}

		public ParameterThatLinkedWithVariableSnapshot CreateSnapshot()
		{
			return new ParameterThatLinkedWithVariableSnapshot(ParameterUniqueId, _path.CreateSnapshot(), MinimumValue, MaximumValue);
		}

		/// <summary>
		/// Returns a new instance with the renamed path. Minimum and maximum are carried over
		/// from the original.
		/// </summary>
		public ParameterThatLinkedWithVariable SetUserParameterName(string name)
		{
			return new ParameterThatLinkedWithVariable(_path.ChangeParameterName(name), ParameterUniqueId)
			{
				MinimumValue = MinimumValue,
				MaximumValue = MaximumValue
			};
		}

		/// <summary>
		/// Because the range takes part in equality, two links with the same path and id but
		/// different minimums are not equal.
		/// </summary>
		protected override IEnumerable<object> GetEqualityAttributes()
		{
			yield return this._path;
			yield return ParameterUniqueId;
			yield return MinimumValue;
			yield return MaximumValue;
		}

		public string GetFullPath()
		{
			return _path.FullPath;
		}

		public override string ToString()
		{
			return $@"{nameof(ParameterThatLinkedWithVariable)} [Path={_path}, ParameterId={ParameterUniqueId}]";
		}
	}
}

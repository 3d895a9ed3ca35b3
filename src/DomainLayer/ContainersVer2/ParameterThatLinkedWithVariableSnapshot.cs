namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	/// <summary>
	/// Снимок состояния <see cref="ParameterThatLinkedWithVariable" />
	/// </summary>
	public sealed class ParameterThatLinkedWithVariableSnapshot
	{
		/// <summary>
		/// Id связанного параметра
		/// </summary>
		public int ParameterUniqueId { get; }

		/// <summary>
		/// Путь к параметру
		/// </summary>
		public ParameterPathSnapshot ParameterPath { get; }

		/// <summary>
		/// Copied as-is and may be null when the source had no valid range.
		/// </summary>
		public string MinimumValue { get; }

		public string MaximumValue { get; }

		public ParameterThatLinkedWithVariableSnapshot(int parameterUniqueId, ParameterPathSnapshot parameterPath, string minimumValue, string maximumValue)
		{
			ParameterUniqueId = parameterUniqueId;
			this.ParameterPath = parameterPath;
			MinimumValue = minimumValue;
			MaximumValue = maximumValue;
		}
	}
}

/*
 * Immutable pair of base variable state and variable description, produced by
 * ServiceVariableInfo.CreateSnapshot and consumed by its snapshot constructor.
 */
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Models
{
	public sealed class ServiceVariableSnapshot
	{
		public VariableSnapshot VariableSnapshot { get; }
		public VariableDescriptionSnapshot DescriptionSnapshot { get; }
		public ServiceVariableSnapshot(VariableSnapshot variableSnapshot, VariableDescriptionSnapshot descriptionSnapshot)
		{
			this.VariableSnapshot = variableSnapshot;
			this.DescriptionSnapshot = descriptionSnapshot;
		}
	}
}

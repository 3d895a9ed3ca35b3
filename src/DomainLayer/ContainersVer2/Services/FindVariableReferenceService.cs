using System;
using System.Linq;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Services;

/// <summary>
/// Finds the container reference of a variable by the parameter it links.
/// </summary>
public sealed class FindVariableReferenceService
{
	/// <summary>
	/// A variable that no parameter with this id references throws <see cref="InvalidOperationException"/>.
	/// </summary>
	public VariableReferenceFromContainer FindByParameterId(int parameterUniqueId, IVariableDescriptor variableDescriptor) =>
		variableDescriptor.GetReferences().OfType<VariableReferenceFromContainer>()
			.FirstOrDefault(item => item.Parameter.ParameterUniqueId == parameterUniqueId)
		?? throw new InvalidOperationException();
}

/*
 * Lets external visualization pick and resolve program variables. Lookups by id pass straight
 * through to the variable source, while SelectVariable opens a container-based selection limited
 * by a combined specification.
 */
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	internal sealed class ExternalVisualizationHost : IExternalVisualizationHost
	{
		public ExternalVisualizationHost(IVariableSource variableSource, ISelectVariableFromContainersService selectVariableFromContainersService)
		{
			_variableSource = variableSource;
			_selectVariableFromContainersService = selectVariableFromContainersService;
		}
		#region Implementation of IVariableSource

		/// <summary>
		/// A variable qualifies only if all three conditions hold: it can be cast from the
		/// preferred type, it passes NotRetainStandardVariableSpecification, and it does not carry
		/// a VariableReferenceFromContainer reference.
		/// </summary>
		public IVariableDescriptor SelectVariable(VariableType preferVariableType, IVariableDescriptor current)
		{
			var specification = new AndSpecification<BaseVariableInfo>(
				new FromVariableTypeCastSpecification(preferVariableType),
				NotRetainStandardVariableSpecification.Instance,
				new NotSpecification<BaseVariableInfo>(new VariableWithReferenceOfTypeSpecification<DomainLayer.ContainersVer2.References.VariableReferenceFromContainer>())
			);
			return _selectVariableFromContainersService.SelectVariableFromComplexContainer(preferVariableType, current, specification);
		}

		public IVariableDescriptor GetVariableDescriptor(Guid idVariable)
		{
			return _variableSource.GetVariableDescriptor(idVariable);
		}

		public BaseVariable GetVariable(Guid idVariable, ProgramCode program)
		{
			return _variableSource.GetVariable(idVariable, program);
		}

		public bool IsUsed(Guid variableId)
		{
			return _variableSource.IsUsed(variableId);
		}

		#endregion Implementation of IVariableSource

		private readonly IVariableSource _variableSource;
		private readonly ISelectVariableFromContainersService _selectVariableFromContainersService;
	}
}

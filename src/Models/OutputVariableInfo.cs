/*
 * Describes one output of the programmable relay and resolves it to the program's generated
 * variable, forcing that variable to this info's type before returning it.
 */
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Models
{
	/// <summary>
	/// класс OutputVariableInfo описывает вывод программируемого реле
	/// </summary>
	sealed class OutputVariableInfo : BaseOutputVariableInfo
	{
		readonly RedefineInputOutputVariableTypeService _redefineService;

		internal OutputVariableInfo(int outputIndex)
			: base(outputIndex)
		{
			_redefineService = new RedefineInputOutputVariableTypeService();
		}

		public override BaseVariable GetRealVariable(ProgramCode program)
		{
			// The output number is mapped to the program's output and then to its variable; if no
			// variable exists, a ProgrammableRelayException is thrown instead of returning null.
			var baseVariable = program.Generator.GetVariable(program.GetOutput(this.OutputNumber));
			if (baseVariable == null)
			{
				throw new ProgrammableRelayException();
			}

			// The found variable is adjusted in place to this info's TypeVariable, so callers
			// always receive it with the declared type.
			_redefineService.Redefine(this.TypeVariable, baseVariable);
			return baseVariable;
		}

		public override GlobalVariableIndex GetGlobalVariableIndex()
		{
			// Outputs use 0 as the first index component and the output number as the second.
			return new GlobalVariableIndex(0u, this.OutputNumber);
		}
	}
}

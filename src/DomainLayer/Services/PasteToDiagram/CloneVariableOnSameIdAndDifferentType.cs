/*
 * Adapter that replaces a pasted variable with its CloneWithNewId result when the project already
 * holds a variable with the same unique id but a different type or name; otherwise the variable
 * passes through unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
	internal sealed class CloneVariableOnSameIdAndDifferentType : VariableToProjectAdapter
	{
		public override BaseVariableInfo AdaptVariable(BaseVariableInfo variable, IEnumerable<BaseVariableInfo> currentVariables)
		{
			if (currentVariables.Any(v => v.UniqueId == variable.UniqueId
			                              && (v.TypeVariable != variable.TypeVariable || v.NameVariable != variable.NameVariable)))
				return variable.CloneWithNewId();

			return variable;
		}
	}
}

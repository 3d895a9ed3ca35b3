/*
 * Equality used when matching pasted variables with existing ones. The base comparer calls two
 * variables equal when name, variable type and runtime class all match. PasteVariableComparer also
 * requires every injected rule that applies to the pair. NetworkVariablesEqualityRule, for two
 * network variables, adds equal register address and bit. Rules can only narrow base equality, so
 * hashing with the base comparer alone stays consistent with Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
	internal class BasePasteVariableComparer : IEqualityComparer<BaseVariableInfo>
	{
		public bool Equals(BaseVariableInfo x, BaseVariableInfo y)
		{
			// Two nulls are equal; one null against a value is not.
			if (x == null && y == null)
				return true;

			if (x == null || y == null)
				return false;

			return x.NameVariable == y.NameVariable
				   && x.TypeVariable == y.TypeVariable
				   && x.GetType() == y.GetType();
		}

		public int GetHashCode(BaseVariableInfo obj)
		{
			return obj.NameVariable?.GetHashCode() ?? 0 ^
				   obj.TypeVariable.GetHashCode() ^
				   obj.GetType().GetHashCode();
		}
	}

	internal class NetworkVariablesEqualityRule : IVariablesEqualityRule
	{
		public bool IsApplicable(BaseVariableInfo x, BaseVariableInfo y)
		{
			return x is NetworkVariableInfo && y is NetworkVariableInfo;
		}

		public bool Equals(BaseVariableInfo x, BaseVariableInfo y)
		{
			if (x == null && y == null)
				return true;

			if (x == null || y == null)
				return false;

			if (x is NetworkVariableInfo networkVariableX && y is NetworkVariableInfo networkVariableY)
				return networkVariableX.AddressRegister == networkVariableY.AddressRegister
					   && networkVariableX.AddressBit == networkVariableY.AddressBit;

			return false;
		}
	}
	
	
	internal class PasteVariableComparer : IEqualityComparer<BaseVariableInfo>
	{
		private readonly IEnumerable<IVariablesEqualityRule> _additionalRules;
		private readonly BasePasteVariableComparer _baseComparer = new BasePasteVariableComparer();

		public PasteVariableComparer(IEnumerable<IVariablesEqualityRule> additionalRules)
		{
			_additionalRules = additionalRules ?? throw new ArgumentNullException(nameof(additionalRules));
		}

		public bool Equals(BaseVariableInfo x, BaseVariableInfo y)
		{
			// Only rules whose IsApplicable accepts the pair are checked; with none applicable,
			// All is true and the base result stands.
			var rules = _additionalRules.Where(r => r.IsApplicable(x, y));
			return _baseComparer.Equals(x, y) && rules.All(r => r.Equals(x, y));
		}

		public int GetHashCode(BaseVariableInfo obj)
		{
			return _baseComparer.GetHashCode(obj);
		}
	}
}

/*
 * Keeps compiled functions in memory, keyed by UniqueId. Store overwrites any entry with the same
 * id, and LoadByUniqueId returns null for an unknown id.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
	public sealed class CompiledFunctionRepository : ICompiledFunctionRepository
	{
		private readonly Dictionary<Guid, CompiledFunction> _functions = new Dictionary<Guid, CompiledFunction>();

		public CompiledFunction LoadByUniqueId(Guid functionId)
		{
			return _functions.TryGetValue(functionId, out var index) ? index : null;
		}

		public void Store(CompiledFunction function)
		{
			_functions[function.UniqueId] = function;
		}
	}
}

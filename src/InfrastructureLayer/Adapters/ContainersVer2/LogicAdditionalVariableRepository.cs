
/*
 * Keeps additional variables in memory, keyed by the UId of the variable they are linked to. Store
 * allows at most one Input and one Output per key. The load methods return null when a key or
 * storage type has nothing stored. Clear empties the whole store.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	internal sealed class LogicAdditionalVariableRepository : IAdditionalVariableRepository
	{
		// Может быть не более 2 дополнительных переменных: одна входная и одна выходная.
		private readonly Dictionary<Guid, List<BaseAdditionalVariable>> _additionalVariables;

		public LogicAdditionalVariableRepository()
			=> _additionalVariables = new Dictionary<Guid, List<BaseAdditionalVariable>>();

		public BaseAdditionalVariable LoadInputVariableByVariableInfo(Guid variableInfoUId)
		{
			if (_additionalVariables.TryGetValue(variableInfoUId, out var value) == false)
				return null;

			// SingleOrDefault cannot see two Input entries, because Store rejects a second entry
			// of the same storage type.
			return value.SingleOrDefault(item => item.StorageType == Owen.ProgrammableRelay.StorageType.Input);
		}

		public bool ContainsAdditionalOutputForVariableInfo(Guid variableInfoUId)
			=> LoadOutputVariableByVariableInfo(variableInfoUId) != null;

		public BaseAdditionalVariable LoadOutputVariableByVariableInfo(Guid variableInfoUId)
		{
			if (_additionalVariables.TryGetValue(variableInfoUId, out var value) == false)
				return null;

			return value.SingleOrDefault(item => item.StorageType == Owen.ProgrammableRelay.StorageType.Output);
		}

		/// <summary>
		/// The first variable for a key creates its list. After that, each storage type may appear
		/// once. For example, storing Input and then Output for one UId succeeds, but a second
		/// Input throws.
		/// </summary>
		public void Store(BaseAdditionalVariable additionalVariable)
		{
			if (_additionalVariables.TryGetValue(additionalVariable.LinkedVariableUId, out var additionalVariableList) == false)
			{
				_additionalVariables.Add(additionalVariable.LinkedVariableUId, new List<BaseAdditionalVariable> { additionalVariable });
				return;
			}

			if (additionalVariableList.Any(item => item.StorageType == additionalVariable.StorageType))
				throw new RemoteVariableLinkWithMoreOneInputOrOutputException();

			additionalVariableList.Add(additionalVariable);
		}

		public void Clear()
			=> _additionalVariables.Clear();
	}
}

/*
 * Maps a parameter id to a string index, with null returned for ids that were never stored.
 */
using ProgramRelayFBD.Annotations;
using Owen.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	[UsedImplicitly]
	public sealed class StringIndexRepository : IStringIndexRepository
	{

		private readonly Dictionary<Guid, int> _stringIndexes;

		public StringIndexRepository()
		{
			_stringIndexes = new Dictionary<Guid, int>();
		}
		public void Store(Guid parameterGuid, int stringIndex)
		{
			// Dictionary.Add throws ArgumentException when the same id is stored a second time.
			_stringIndexes.Add(parameterGuid, stringIndex);
		}	
		public int? LoadByVariableInfoUniqueId(Guid parameterGuid)
		{
			if (!_stringIndexes.TryGetValue(parameterGuid, out var stringIndex))
			{
				return null;
			}

			return stringIndex;
		}
	}
}

/*
 * Persists ST functions. Saving takes a snapshot of every function in the repository and writes
 * the snapshots as one version 1 list under STFunctions. Loading empties the repository and then
 * rebuilds a Function from each snapshot.
 */
using Nevron.Diagram.Extensions;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.PersistentSections
{
	internal sealed class StFunctionsSection : BaseSection
	{
		private readonly IFunctionRepository _stFunctionRepository;

		public StFunctionsSection(IFunctionRepository stFunctionRepository, BaseSection next = null) : base(next)
		{
			_stFunctionRepository = stFunctionRepository;
		}

		protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			yield return new NPersistentSection("STFunctions", new VersionSection(1u, _stFunctionRepository.LoadAll().Select((Function item) => item.CreateSnapshot()).ToList()));
			yield break;
		}

		public static void LoadSectionToRepository(NPersistentSection section, IFunctionRepository stFunctionRepository)
		{
			// Both type checks run before Clear, so a malformed section throws and leaves the
			// repository as it was. The stored version number is not checked.
			if (!(section.Object is VersionSection versionSection))
			{
				throw new SerializationException();
			}
			if (!(versionSection.Object is List<FunctionSnapshot> range))
			{
				throw new SerializationException();
			}
			stFunctionRepository.Clear();
			foreach (FunctionSnapshot item in range)
			{
				stFunctionRepository.Store(new Function(item));
			}
		}
	}
}

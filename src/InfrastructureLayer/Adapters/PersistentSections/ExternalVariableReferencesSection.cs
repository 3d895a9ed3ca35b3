/*
 * Saves an array of reference snapshots as a single section named LinkedContainerParameters,
 * wrapped in version 1, and reads that array back from a loaded section.
 */
using System.Collections.Generic;
using Nevron.Diagram.Extensions;
using ProgramRelayFBD.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.PersistentSections
{
	internal sealed class ExternalVariableReferencesSection : BaseSection
	{
		private readonly object[] _referenceSnapshots;

		public ExternalVariableReferencesSection(object[] referenceSnapshots, BaseSection next = null) : base(next)
		{
			_referenceSnapshots = referenceSnapshots;
		}

		protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			yield return new NPersistentSection("LinkedContainerParameters",
				new VersionSection(1u, _referenceSnapshots));
		}

		/// <summary>
		/// Throws SerializationException when the section object is not a VersionSection or when
		/// its payload is not an object array; the version number is not checked.
		/// </summary>
		public static object[] DeserializeSection(NPersistentSection section)
		{
			var parentObject = section.Object as VersionSection;
			if (parentObject == null)
				throw new System.Runtime.Serialization.SerializationException();

			if (!(parentObject.Object is object[] objects))
				throw new System.Runtime.Serialization.SerializationException();

			return objects;
		}
	}
}

/*
 * A chain node with no sections of its own: GetSections throws NotSupportedException, so
 * SaveSections over a chain that contains it fails once enumeration reaches this node.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram.Extensions;
using ProgramRelayFBD.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.PersistentSections
{
	/// <summary> Секция простого сохранения. </summary>
	internal sealed class MacroSection : BaseSection
	{
		/// <summary> Секция простого сохранения. </summary>
		internal MacroSection(BaseSection next = null) : base(next)
		{
		}

		protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			throw new NotSupportedException();
		}
	}
}

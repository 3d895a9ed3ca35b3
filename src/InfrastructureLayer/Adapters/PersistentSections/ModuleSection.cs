/*
 * Persists module descriptions. Saving emits one Modules section per description, each holding
 * that description's bytes under version 1. Loading appends the decoded description to the form's
 * list. It also accepts a section holding a bare memory stream, and it silently ignores any other
 * object or version.
 */
using Nevron.Diagram.Extensions;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Serialization;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.PersistentSections
{
	internal sealed class ModuleSection : BaseSection
	{
		private const uint CurrentVersion = 1u;

		internal ModuleSection(BaseSection next) : base(next)
		{
		}

		internal static void LoadSection(IFormView mainForm, NPersistentSection section)
		{
			if (!(section.Object is VersionSection versionSection))
			{
				if (!(section.Object is System.IO.MemoryStream stream))
				{
					return;
				}
				mainForm.ListModuleDescriptions.Add(ModuleDescription.LoadDescription(stream));
				return;
			}
			else
			{
				if (versionSection.Version != 1u)
				{
					return;
				}
				if (!(versionSection.Object is byte[] array))
				{
					return;
				}
				using (var ms = new System.IO.MemoryStream(array))
				{
					mainForm.ListModuleDescriptions.Add(ModuleDescription.LoadDescription(ms));
				}
				return;
			}
		}

		protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			IFormView mainForm = loader.MainForm;
			foreach (ModuleDescription p in mainForm.ListModuleDescriptions)
			{
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
				{
					p.SaveDescription(ms);
					// ToArray copies the bytes out, so the section stays valid after the stream is
					// disposed when the iterator resumes.
					yield return new NPersistentSection("Modules", new VersionSection(1u, ms.ToArray()));
				}
			}
			yield break;
		}
	}
}

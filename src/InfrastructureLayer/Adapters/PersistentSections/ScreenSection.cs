/*
 * Writes and reads the screens section. The constructor wraps the supplied data together with a
 * fixed library file name and adapter class name. On load, the presenter loads the visualization
 * module by those names and hands it the stored data as bytes.
 */
using Nevron.Diagram.Extensions;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Serialization;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.PersistentSections
{
	internal sealed class ScreenSection : BaseSection
	{
		private const uint CurrentVersion = 1u;

		private readonly object _data;

		internal ScreenSection(object data, BaseSection next = null) : base(next)
		{
			_data = new VisualizationLibraryInfo("AQteck.Visualization.dll", "AQteck.Visualization.VisualizationAdapter", data);
		}

		internal static void LoadSection(IFormView mainForm, NPersistentSection section)
		{
			if (!(section.Object is VersionSection versionSection))
			{
				throw new SerializationException(Resources.String563);
			}
			// Versions other than 1 are skipped without error, while a section that is not a
			// VersionSection throws.
			if (versionSection.Version != 1u)
			{
				return;
			}
			// A null object reaches Deserialize and throws there. An object of another type fails
			// this cast.
			Deserialize((VisualizationLibraryInfo)versionSection.Object, mainForm);
		}

		private static void Deserialize(VisualizationLibraryInfo info, IFormView mainForm)
		{
			if (info == null)
			{
				throw new InvalidOperationException(Resources.String518);
			}
			mainForm.Presenter.LoadVisualizationModule(info.FileName, info.NameClass).Deserialize((IEnumerable<byte>)info.Data);
		}

		protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			yield return new NPersistentSection("Screens", new VersionSection(1u, _data));
			yield break;
		}
	}
}

/*
 * Saves and restores the project settings models as a versioned persistent section. Saving writes
 * one list, holding only models whose concrete type carries SerializableAttribute, under version
 * 5. Loading accepts versions 1 to 5 and flattens the lists that version stored into one sequence.
 * It then replaces the repository contents with that sequence and raises an event for any device
 * extension models. For versions 2 and above it finally runs the deserialization hook on every
 * model now in the repository.
 */
using Nevron.Diagram.Extensions;
using Owen.ExternalInterfaces;
using Owen.General;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.PersistentSections
{
	internal sealed class DeviceOptionsSection : BaseSection
	{
		private const uint CurrentVersion = 5u;

		private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

		public DeviceOptionsSection(IProjectSettingsModelRepository projectSettingsModelRepo, BaseSection next = null) : base(next)
		{
			_projectSettingsModelRepo = projectSettingsModelRepo;
		}

		protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			// The single list is wrapped in an array because loading for versions 2 and later
			// expects an array of lists. The filter drops models whose type is not marked
			// serializable, so they are never written.
			List<IModelInfo>[] array = new List<IModelInfo>[]
			{
				_projectSettingsModelRepo.GetAll().ToList()
			}.Select(delegate(List<IModelInfo> item)
			{
				return (from el in item
				where el.GetType().GetCustomAttributes(typeof(SerializableAttribute), false).Any()
				select el).ToList();
			}).ToArray();
			yield return new NPersistentSection("DeviceOptions", new VersionSection(5u, array));
			yield break;
		}

		internal static void LoadSection(FormPresenter mainPresenter, NPersistentSection section, BaseModelInfoDeserialization modelInfoDeserialization, IProjectSettingsModelRepository projectSettingsModelRepo)
		{
			void AddModelsToRepository(IEnumerable<IModelInfo> models)
			{
				// Materialized before Clear, so the whole input is enumerated before the
				// repository is emptied.
				List<IModelInfo> list = models.ToList();
				projectSettingsModelRepo.Clear();
				foreach (IModelInfo item in list)
				{
					projectSettingsModelRepo.Add(item, null);
				}
				// The event is raised only when at least one device extension model was loaded.
				List<DeviceExtensionModel> deviceExtensionModels = list.OfType<DeviceExtensionModel>().ToList();
				if (deviceExtensionModels.Count > 0)
				{
					DomainEvents.RaiseWithDeferredCreation(() => new DeviceExtensionModelsAddedToProjectEvent(deviceExtensionModels));
				}
			}
			void OnDeserializeModels()
			{
				foreach (IModelInfo modelInfo in projectSettingsModelRepo.GetAll())
				{
					modelInfoDeserialization.OnDeserialize(modelInfo);
				}
			}
			VersionSection versionSection = section.Object as VersionSection ?? throw new SerializationException(ProgramRelayFBD.Properties.Resources.String563);
			uint version = versionSection.Version;
			// Version 1 stored one bare list, so no array is read for it. Every later version must
			// hold an array of lists, or loading stops with an exception.
			List<IModelInfo>[] array = version == 1u ? null : versionSection.Object as List<IModelInfo>[] ?? throw new SerializationException(ProgramRelayFBD.Properties.Resources.String605);
			switch (version)
			{
			case 1u:
				AddModelsToRepository(versionSection.Object as List<IModelInfo>);
				break;
			case 2u:
				// Each version stored a fixed number of lists: 2 for version 2, 3 for version 3, 2
				// for version 4 and 1 for version 5. A different count is rejected before the
				// repository is touched.
				if (array.Length != 2)
				{
					throw new SerializationException(ProgramRelayFBD.Properties.Resources.String605);
				}
				AddModelsToRepository(array[0].Concat(array[1]));
				OnDeserializeModels();
				break;
			case 3u:
				if (array.Length != 3)
				{
					throw new SerializationException(ProgramRelayFBD.Properties.Resources.String605);
				}
				AddModelsToRepository(array[0].Concat(array[1].Concat(array[2])));
				OnDeserializeModels();
				break;
			case 4u:
				if (array.Length != 2)
				{
					throw new SerializationException(ProgramRelayFBD.Properties.Resources.String605);
				}
				AddModelsToRepository(array[0].Concat(array[1]));
				OnDeserializeModels();
				break;
			case 5u:
				if (array.Length != 1)
				{
					throw new SerializationException(ProgramRelayFBD.Properties.Resources.String605);
				}
				AddModelsToRepository(array[0]);
				OnDeserializeModels();
				break;
			default:
				throw new NotSupportedException();
			}
		}
	}
}

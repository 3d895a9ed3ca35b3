using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Nevron.Diagram;
using Nevron.Diagram.Extensions;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.PersistentSections
{
	/// <summary>
	/// Секция для сохранения проекта
	/// </summary>
	internal sealed class ProjectSection : BaseSection
	{
		/// <summary>
		/// Текущая версия документа
		/// </summary>
		private const uint CurrentVersion = 2u;

		/// <summary>
		/// Диаграмма
		/// </summary>
		private readonly NDrawingDocument _document;

		/// <summary>
		/// Секция для сохранения проекта
		/// </summary>
		internal ProjectSection(BaseSection next, NDrawingDocument document) : base(next)
		{
			_document = document;
		}

		/// <summary>
		/// Загрузка секции
		/// </summary>
		/// <param name="mainForm">Основное окно</param>
		/// <param name="section">Секция для загрузки</param>
		/// <param name="deviceAdjustmentOptionsRepo">Хранилище настроек проекта</param>
		/// <param name="deviceTargetRepo"> репозиторий целевого устройства для проекта</param>
		internal static DrawingDocument LoadSection(IFormView mainForm, NPersistentSection section,
			IProjectSettingsModelRepository deviceAdjustmentOptionsRepo, IDeviceTargetRepository deviceTargetRepo)
		{
			DrawingDocument document;
			// Files with a VersionSection get a settings command chosen by version. Older files
			// without one fall back to the presenter's default device-options command.
			if (section.Object is VersionSection vs)
			{
				// The cast throws InvalidCastException when the stored object is not a
				// DrawingDocument.
				document = (DrawingDocument) vs.Object;
				mainForm.SerializationPresenter.AddDeserializationCommand(
					CreateDeviceSettingsCommand(vs.Version, mainForm, deviceAdjustmentOptionsRepo));
			}
			else
			{
				document = (DrawingDocument) section.Object;
				mainForm.SerializationPresenter.AddDeserializationCommand(mainForm.Presenter.DeviceOptionsCreateCommand);
			}

			var deploymentService = new DeployMainDeviceTargetService(deviceTargetRepo);
			// The device target is deployed from the loaded document's device description, after
			// the settings command has been queued.
			deploymentService.DeployByDevValue(document.DeviceDescription.Dev);
			return document;
		}

		/// <summary>
		/// Создает команду по установке настроек устройства, учитывая версию секции
		/// </summary>
		/// <param name="version">Версия секции</param>
		/// <param name="mainForm">Основная форма</param>
		/// <param name="deviceAdjustmentOptionsRepo">Репозиторий для хранения настроек устройства</param>
		private static ICommand CreateDeviceSettingsCommand(uint version, IFormView mainForm,
			IProjectSettingsModelRepository deviceAdjustmentOptionsRepo)
		{
			// Version 1 loads default device settings and version 2 loads missing ones. Any other
			// version throws, so raising CurrentVersion needs a new case here.
			switch (version)
			{
				case 1u:
					return new LoadDefaultDeviceSettingCommand(mainForm, deviceAdjustmentOptionsRepo);
				case 2u:
					return new LoadMissingDeviceSettingCommand(mainForm, deviceAdjustmentOptionsRepo);
				default:
					throw new SerializationException();
			}
		}

		/// <see cref="BaseSection.GetSections" />
		protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			// Saved with CurrentVersion (2), so a file written here loads through the version 2
			// branch.
			yield return new NPersistentSection("Document",
				new VersionSection(CurrentVersion, _document));
		}
	}
}

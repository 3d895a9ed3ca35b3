/*
 * Builds a new project for a chosen device description and opens it. ProjectFactory creates the
 * document from the network info, the macro import service and the three injected repositories.
 * The document then gets the update-program service. The scheme document collection is cleared and
 * given this document, and a tab titled from resources is opened. Finally its undo history is
 * reset, so the new project starts with nothing to undo, and it is returned wrapped as a newly
 * created project.
 */
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;
using System;
using Nevron.UI.WinForm.Docking;

namespace ProgramRelayFBD.ApplicationLayer
{
	public sealed class CreateNewProjectService
	{
		private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
		private readonly IDescriptionItemRepository _descriptionItemRepository;
		private readonly IContainerTemplateRepository _containerTemplateRepository;
		public CreateNewProjectService(IProjectSettingsModelRepository projectSettingsModelRepository,
			IDescriptionItemRepository descriptionItemRepository,
			IContainerTemplateRepository containerTemplateRepository)
		{
			_projectSettingsModelRepo = projectSettingsModelRepository;
			_descriptionItemRepository = descriptionItemRepository;
            _containerTemplateRepository = containerTemplateRepository;
		}

		public OpenedOrCreatedProject CreateByDeviceDescription(DeviceDescription deviceDescription, IUpdateUserProgramService updateUserProgram,
			ISchemeDocumentCollection schemeDocumentCollection, IMainPresenter mainPresenter, 
			INetworkDevicesInfo networkDevicesInfo,
			IImportMacroToProjectService importMacroToProjectService)
		{
			var document = ProjectFactory.Create(deviceDescription, networkDevicesInfo, importMacroToProjectService, 
                _containerTemplateRepository, _descriptionItemRepository, _projectSettingsModelRepo);
			document.SetUpdateProgramService(updateUserProgram);
			// Clearing before adding means the new document does not sit beside documents of an
			// earlier project.
			schemeDocumentCollection.ClearSchemeDocumentCollection();

			schemeDocumentCollection.AddDocumentToSchemeCollection(document);
			mainPresenter.AddTabOfProjectDocument(document, Properties.Resources.TitleProject, true);

			var historyManager = (HistoryManager) document.GetServiceOfType(typeof(HistoryManager));
			// A document without a HistoryManager service is treated as an error: an
			// InvalidOperationException names the missing service instead of the reset failing on
			// null.
			if (historyManager == null)
				throw new InvalidOperationException(string.Format(Owen.ExternalInterfaces.Properties.Resources.ServiceNotFound, nameof(HistoryManager)));
			historyManager.Reset();
			return OpenedOrCreatedProject.CreateNewProject(document);
		}
	}
}

using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ExternalInterfaces.DomainEvents;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.General;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	/// <summary>
	/// Сервис сохранения моделей изменений контейнеров типовых устройств в хранилище проекта.
	/// </summary>
	/// <seealso cref="ProgramRelayFBD.ApplicationLayer.ContainersVer2.ISaveContainerStoreModelsService" />
	public sealed class SaveContainerStoreModelsService : ISaveContainerStoreModelsService
	{
		private readonly IContainerChangeModelRepository _containerChangeModelsRepository;

		private readonly ILinkerDescriptionItemRepository _linkerDescriptionItemRepo;

		private readonly IContainerTemplateRepository _containerTemplateRepository;

		private readonly IFindNodeIndexService _findNodeIndexService;

		private readonly IFindNodeValueService _findNodeValueService;

		private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		/// <param name="containerChangeModelsRepository">Хранилище моделей изменения контейнеров.</param>
		/// <param name="linkerDescriptionItemRepo">Хранилище описательных элементов линковщика.</param>
		/// <param name="containerTemplateRepository">Хранилище шаблонов контейнеров.</param>
		/// <param name="findNodeIndexService">Сервис поиска индекса параметра в контейнере.</param>
		/// <param name="findNodeValueService">Сервис поиска значения параметра в контейнере.</param>
		/// <param name="deviceDescriptionRepository">Хранилище описаний устройств.</param>
		public SaveContainerStoreModelsService(IContainerChangeModelRepository containerChangeModelsRepository, ILinkerDescriptionItemRepository linkerDescriptionItemRepo,
			IContainerTemplateRepository containerTemplateRepository, IFindNodeIndexService findNodeIndexService, IFindNodeValueService findNodeValueService,
			IDeviceDescriptionRepository deviceDescriptionRepository)
		{
			_containerChangeModelsRepository = containerChangeModelsRepository;
			_linkerDescriptionItemRepo = linkerDescriptionItemRepo;
			_containerTemplateRepository = containerTemplateRepository;
			_findNodeIndexService = findNodeIndexService;
			_findNodeValueService = findNodeValueService;
			_deviceDescriptionRepository = deviceDescriptionRepository;
		}

		/// <summary>
		/// Выполняет сохранение моделей изменений контейнеров типового устройства в хранилище проекта.
		/// </summary>
		/// <param name="containerModels">Список моделей изменений контейнеров типового устройства.</param>
		/// <param name="deviceInstanceUId">Глобальный уникальный идентификатор устройства в проекте.</param>
		public void Save(IEnumerable<IContainerModel> containerModels, Guid deviceInstanceUId)
		{
			var receivedList = containerModels.ToList();

			// пропуск если нет изменений
			var existing = _containerChangeModelsRepository.LoadAllByDeviceInstanceId(deviceInstanceUId).ToList();
			// Comparison is order-sensitive and uses each model's own equality; an unchanged list
			// skips storing, linker records and the modified event.
			if (existing.SequenceEqual(receivedList))
			{
				return;
			}
			
			_containerChangeModelsRepository.Store(receivedList, deviceInstanceUId);

			// Так как интерфейс линковщика не предоставляет возможности доступа к его внутренней модели, вынуждены применить часть логики линковщика для нахождения
			// ссылок с изменениями, чтобы создать записи для добавленных изменений в логике линковщика.

			var linkerDescItems = _linkerDescriptionItemRepo.LoadLinkDescriptionItems().ToList();
			// A missing CONTAINERS node is passed as null, but a missing LINKS node throws; more
			// than one of either throws in SingleOrDefault.
			var cont = new ContainersSection(linkerDescItems.GetNodes("CONTAINERS").SingleOrDefault());
			var links = linkerDescItems.GetNodes("LINKS").SingleOrDefault() ?? throw new InvalidOperationException();

			// Для изменений в моделях контейнеров будем искать ссылки, затрагиваемые изменениями параметров. В случае,
			// если найдена затрагиваемая ссылка, создаем запись об изменении линковщика

			foreach (var containerChanges in receivedList.GroupBy(item => item.ContainerName))
			{
				var containerName = containerChanges.Key;
				var variableName = cont.GetVariableNameByContainerName(containerName);

				// Containers with no linker variable have no links to update.
				if (variableName == null) 
					continue;

				foreach (var change in containerChanges.SelectMany(item => item.GetValues()))
				{
					// Loaded for each change, and a missing template aborts after the models are
					// already stored.
					var containerDescriptor = _containerTemplateRepository.LoadContainerByName(containerName, _deviceDescriptionRepository) ?? throw new InvalidOperationException();
					var nodeId = change.ParameterId.ToString();
					var index = _findNodeIndexService.FindByParameterId(nodeId, containerDescriptor);
					var value = _findNodeValueService.FindByNodeIndex(index, containerDescriptor);
					var location = new Owen.ProgrammableRelay.ContainersVer2.ParameterLocation(containerName, change.ParameterId);
					var point = LinkPoint.AsContainerNodeWithValueAndIndex(variableName, index, value);

					// Link names are matched to the changed property name case-sensitively.
					foreach (var c in links.GetContainerLinksWithModifiers(point).Where(item => string.Equals(item.Name, change.PropertyName, StringComparison.InvariantCulture)))
					{
						_containerChangeModelsRepository.StoreLinkerChange(new LinkerChange(ModifierEntry.FromDescriptionNodeValue(change), location, LinkerChangeAction.Remove), deviceInstanceUId);
					}
				}
			}

			DomainEvents.Raise(new ProjectModifiedEvent());
		}
	}
}

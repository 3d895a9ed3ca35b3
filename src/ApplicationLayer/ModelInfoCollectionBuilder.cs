/*
 * Builds the list of models for a device through a fluent chain: each Add method appends what the
 * device description calls for and returns the builder, and Build hands back the same internal
 * list. Most Add methods skip adding when a model of that type is already present, so repeating a
 * call or passing such a model to the constructor does not duplicate it; screen models are added
 * on every call. The ContainersVer2 step also updates container node parameters in the project
 * document against the new device model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProgramRelayFBD.Annotations;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.ApplicationLayer
{
	/// <summary>
	///     Построитель для подготовки моделей муфты.
	/// </summary>
	internal sealed class ModelInfoCollectionBuilder
	{
		private readonly DeviceDescription _deviceDescription;
		private readonly List<IModelInfo> _models;

		/// <summary>
		///     Инициализирует новый экземпляр класса.
		/// </summary>
		/// <param name="deviceDescription">Дескриптор устройства.</param>
		/// <param name="models">Модели для встраивания.</param>
		public ModelInfoCollectionBuilder(DeviceDescription deviceDescription, [CanBeNull] IEnumerable<IModelInfo> models = null)
		{
			_deviceDescription = deviceDescription;
			// The incoming sequence is copied, so later changes to it do not affect the builder;
			// null starts an empty list.
			var l = models?.ToList();
			_models = new List<IModelInfo>(l ?? Enumerable.Empty<IModelInfo>());
		}

		/// <summary>
		///     Добавляет модель установки даты-времени.
		/// </summary>
		/// <param name="device">Устройство.</param>
		public ModelInfoCollectionBuilder AddDataTimeModel(Device device)
		{
			// Added only when the description allows setting the device time.
			if (_deviceDescription.CanSetTime && !_models.OfType<DateTimeModel>().Any())
			{
				_models.Add(new DateTimeModel(device));
			}

			return this;
		}

		/// <summary>
		///     Добавляет в модели муфты дизайнер экранов.
		/// </summary>
		public ModelInfoCollectionBuilder AddScreenModel()
		{
			// Each screen module is loaded, initialized and cast to IModelFactory; a module not
			// implementing that interface throws InvalidCastException.
			foreach (IModelInfo model in LoadDeviceScreens(_deviceDescription)
				.Select(module => ((IModelFactory)module).CreateModel(new DeviceInfo(-1))))
			{
				_models.Add(model);
			}

			return this;
		}

		/// <summary>
		///     Добавляет в модели муфты устройства модель расширенных настроек.
		/// </summary>
		public ModelInfoCollectionBuilder AddAlgorithmPropertiesModel()
		{
			if (_deviceDescription.HasExtendedDevParameter && !_models.OfType<AlgorithmPropertiesModel>().Any())
			{
				_models.Add(new AlgorithmPropertiesModel());
			}

			return this;
		}

		public ModelInfoCollectionBuilder AddContainersVer2DeviceModel(DrawingDocument projectDocument)
		{
			// Applies only to ContainersVer2System devices and only once; otherwise the builder is
			// returned unchanged.
			if (!(_deviceDescription.DeviceFamily is ContainersVer2System) || _models.OfType<DeviceModel>().Any())
			{
				return this;
			}

			// Only network variables contribute their models to the device model.
			var variableModels = projectDocument.ManagerInfoVariables
				.GetVariables(null)
				.OfType<NetworkVariableInfo>()
				.Select(item => item.VariableModel);
			var deviceModel = new DeviceModel(variableModels);
			_models.Add(deviceModel);
			var nodes = projectDocument.ActiveLayer.Nodes.OfType<IDynamicElement>().Select(item => item.Properties);

			// Only nodes on the active layer whose properties are container properties are
			// updated, each against the device model just created.
			foreach (IDynamicContainerProperty containerProperty in nodes.OfType<IDynamicContainerProperty>())
			{
				containerProperty.UpdateModeParameterByPinType(
					new UpdateContainerStoreModelService(deviceModel),
					_deviceDescription);
			}

			return this;
		}

		/// <summary>
		/// The internal list itself is returned, so Add calls made after Build change the list the
		/// caller holds.
		/// </summary>
		public List<IModelInfo> Build() => _models;

		private static IEnumerable<IModule> LoadDeviceScreens(DeviceDescription deviceDescription)
		{
			var descriptions = deviceDescription.DeviceFamily.DeviceScreens;

			foreach (var description in descriptions)
			{
				// Library paths in screen descriptions are resolved against the application base
				// directory.
				var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, description.Library);
				var module = ModuleLoader.Resolve<IModule>(path, description.ClassName);
				// Modules load lazily, one per step of the caller's enumeration, each initialized
				// with null before it is yielded.
				module.Initialize(null);
				yield return module;
			}
		}
	}
}

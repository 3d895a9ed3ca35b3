/*
 * Builds a fresh project document for a device. It picks the input/output factory named in the
 * device description, builds the document with that factory and the service variable descriptors,
 * and registers a paste service built from validators and adapters for the given network devices.
 * The name is set and the modified flag is cleared last, so the new project opens as unchanged.
 */
using System;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
	internal sealed class ProjectFactory
	{
		public static DrawingDocument Create(
			DeviceDescription deviceDescription,
			INetworkDevicesInfo networkDevicesInfo,
			IImportMacroToProjectService importComponentToProjectService,
			IContainerTemplateRepository containerTemplateRepository,
			IDescriptionItemRepository descriptionItemRepository,
			IProjectSettingsModelRepository projectSettingsModelRepository)
		{
			var inputSetter = GetInputOutputFactory(deviceDescription, containerTemplateRepository, descriptionItemRepository, projectSettingsModelRepository);

			// The factory is set before service descriptors are added, in the builder's call
			// order.
			var result = new DrawingDocument.Builder<DrawingDocument>(deviceDescription)
				.SetInputsOutputsFactory(inputSetter)
				.AddServiceVariableDescriptors()
				.GetResult();

			var canSupportCreator = CanSupportVariableValidator.GetVariableValidatorsForDocument(result.DeviceDescription, networkDevicesInfo);
			var variableToProjectCreator = VariableToProjectAdapter.GetVariableAdaptersForDocument(networkDevicesInfo);
			// The paste service uses validators chosen for this device and the network device
			// adapters.
			result.ServiceManager.AddService(new DocumentPasteService(canSupportCreator, variableToProjectCreator, importComponentToProjectService));

			result.Name = Resources.NewProject;

			// Cleared after all setup, so changes made while building don't mark the new project
			// as modified.
			result.IsModified = false;
			return result;
		}

		private static InputOutputBaseDeviceFactory GetInputOutputFactory(DeviceDescription deviceDescription,
			IContainerTemplateRepository containerTemplateRepository,
			IDescriptionItemRepository descriptionItemRepository,
			IProjectSettingsModelRepository projectSettingsModelRepository)
		{
			// A device description without a factory name falls back to the default factory.
			if (deviceDescription.DeviceInputOutputFactory == null)
				return new InputOutputDefaultFactory(deviceDescription);

			// The type must resolve or GetType throws; only its simple name is compared, and any
			// name other than the two cases throws NotSupportedException.
			Type deviceInputOutputType = Type.GetType(deviceDescription.DeviceInputOutputFactory, true);
			switch (deviceInputOutputType.Name)
			{
				case "InputOutputDefaultFactory":
					return new InputOutputDefaultFactory(deviceDescription);
				case "DynamicInputOutputFactory":
					return new DynamicInputOutputFactory(deviceDescription, containerTemplateRepository, descriptionItemRepository, projectSettingsModelRepository);
				default:
					throw new NotSupportedException();
			}
		}
	}
}

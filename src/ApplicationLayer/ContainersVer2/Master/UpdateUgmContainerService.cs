/*
 * Sets container default values for each interface of the main device family. The interface-mode
 * parameter defaults to "0" when any remote slave device model is attached to that interface by
 * name, and to "1" otherwise. The interval-between-requests parameter defaults to "10".
 * GetDescriptorSection is an iterator: it loads the container, yields the parameter's section and
 * stores the container only after the caller's loop body has set the default, so each change lands
 * in the stored container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.Services;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.Properties;
using InterfaceDescription = Owen.ProgrammableRelay.ContainersVer2.InterfaceDescription;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master
{
	internal sealed class UpdateUgmContainerService
	{
		private const string SlaveModeValue = "1";
		private const string MasterModeValue = "0";
		private readonly DomainLayer.ContainersVer2.Master.IRemoteSlaveDeviceModelRepository _deviceModelRepository;
		private readonly List<InterfaceDescription> _interfaceDescriptions;
		private readonly DomainLayer.ContainersVer2.IContainerRepository _containerRepository;
		private readonly IFindParameterDescriptorService _findParameterDescriptorService;

		public UpdateUgmContainerService(DomainLayer.ContainersVer2.Master.IRemoteSlaveDeviceModelRepository deviceModelRepository, DomainLayer.ContainersVer2.IContainerRepository containerRepository, IFindParameterDescriptorService findParameterDescriptorService, DomainLayer.ContainersVer2.IDeviceDescriptionRepository deviceDescriptionRepository)
		{
			_deviceModelRepository = deviceModelRepository ?? throw new ArgumentNullException("deviceModelRepository");
			// The interface list is copied once at construction; null DeviceInterfaces throws
			// ArgumentNullException.
			_interfaceDescriptions = (deviceDescriptionRepository.LoadMainDeviceFamily().DeviceInterfaces?.ToList()) ?? throw new ArgumentNullException("DeviceInterfaces");
			_containerRepository = containerRepository ?? throw new ArgumentNullException("containerRepository");
			_findParameterDescriptorService = findParameterDescriptorService ?? throw new ArgumentNullException("findParameterDescriptorService");
		}

		public void Update()
		{
			foreach (InterfaceDescription interfaceDescription in _interfaceDescriptions)
			{
				foreach (DescriptorSection descriptorSection in GetDescriptorSection(interfaceDescription.InterfaceModeParameter))
				{
					// The slave-device lookup runs again for every section yielded for this
					// interface.
					descriptorSection.SetDefaultValue(_deviceModelRepository.GetByInterfaceName(interfaceDescription.Name).Any() ? "0" : "1");
				}
				foreach (DescriptorSection descriptorSection in GetDescriptorSection(interfaceDescription.IntervalBetweenRequests))
				{
					descriptorSection?.SetDefaultValue("10");
				}
			}
		}

		/// <summary>
		/// Nothing runs until enumeration. An empty description yields nothing, and a missing
		/// container or parameter throws during enumeration. StoreContainer runs only when the
		/// caller's loop asks for the next item after its body, so an exception in that body leaves
		/// the container unstored.
		/// </summary>
		private IEnumerable<DescriptorSection> GetDescriptorSection(ParameterDescription description)
		{
			if (description.IsEmpty())
			{
				yield break;
			}
			DomainLayer.ContainersVer2.Model.ContainerDescriptor container = _containerRepository.LoadContainerByName(description.ContainerName) ?? throw new InvalidOperationException(string.Format(Owen.ProgrammableRelay.Properties.Resources.ContainerByNameNotFound, description.ContainerName));
			yield return _findParameterDescriptorService.FindByParameterId(description.ParameterUId, container.GetDescriptorsSections(), null) ?? throw new InvalidOperationException(string.Format(Resources.ContainerParameterNotFound, description.ParameterUId, description.ContainerName));
			_containerRepository.StoreContainer(container);
		}
	}
}

/*
 * Acts as the input/output parameter host for an extension module. It shows message boxes under
 * the application title, returns the device description given at construction, and resolves
 * container parameter descriptions for the module's inputs and outputs. Notifications, context
 * commands and free slot numbers throw NotSupportedException here.
 */
using AQteck.MessageBox;
using Owen.DeviceContainersVer2;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	public class ExtensionModuleInputOutputParameterHost : IInputOutputParameterHost
	{
		private readonly DeviceDescription _deviceDescription;
		private readonly GetContainerInOutParameterDescriptionsService _getContainerInOutParameterDescriptions;

		public ExtensionModuleInputOutputParameterHost(DeviceDescription deviceDescription,
			IContainerTemplateRepository containerTemplateRepository, IDeviceDescriptionRepository deviceDescriptionRepository)
		{
			_deviceDescription = deviceDescription;
			// The lookup service is built once per host, from the two repositories and a new
			// FindDescriptorSectionService, and is reused for every
			// GetInOutContainerParameterDescriptions call.
			_getContainerInOutParameterDescriptions = new GetContainerInOutParameterDescriptionsService(containerTemplateRepository,
				new FindDescriptorSectionService(), deviceDescriptionRepository);
		}

		public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null)
		{
			return MessageBoxEx.Show(text, Brand.Current.AppTitle, buttons, image, owner, hyperLinkProcessor);
		}

		public void ShowNotification(string title, string message, Image image)
		{
			throw new System.NotSupportedException();
		}

		public void ShowErrorMessageWithDetails(System.Exception exception, IWin32Window owner = null)
		{
			MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle);
		}

		public DeviceDescription GetDeviceDescription()
		{
			return _deviceDescription;
		}

		public Nevron.UI.WinForm.Controls.NCommand[] GetContextCommands(TreeNodeEx ownerNode)
		{
			throw new System.NotSupportedException();
		}

		public uint GetFreeSlotNumber()
		{
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Uses the service's extension-module lookup for the given input/output description.
		/// </summary>
		public IEnumerable<IContainerInputOutputParameterDescription> GetInOutContainerParameterDescriptions(InputOutputDescription description)
		{
			return _getContainerInOutParameterDescriptions.GetByExtensionModuleInputOutputDescription(description);
		}
	}
}

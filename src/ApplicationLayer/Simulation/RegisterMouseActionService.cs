/*
 * Initializes mouse actions on simulation elements without leaving the document marked as changed.
 * The modified service is paused if present, and each element is initialized. Then the document's
 * IsModified flag is set back to its prior value and the service is resumed with its earlier
 * status.
 */
using System.Collections.Generic;
using Nevron.Diagram;
using Nevron.Dom;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.Simulation
{
	internal sealed class RegisterMouseActionService : IRegisterMouseActionService
	{
		public void RegisterByElements(IEnumerable<Element> elements, IElementMouseActionService elementMouseActionService,
			NDocument document)
		{
			var modifiedService = document.GetServiceOfType(typeof(ModifiedService));
			var oldModifiedServiceState = modifiedService?.PauseEx();
			var oldIsModified = document.IsModified;

			foreach (var element in elements)
			{
				elementMouseActionService.InitializeElement(element);
			}

			document.IsModified = oldIsModified;
			if (oldModifiedServiceState.HasValue)
			{
				modifiedService.ResumeEx(oldModifiedServiceState.Value);
			}
		}
	}
}

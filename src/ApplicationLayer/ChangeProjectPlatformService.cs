using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer
{
	internal sealed class ChangeProjectPlatformService : IChangeTargetPlatformService
    {
        public void ChangeByRules(IEnumerable<IChangeTargetPlatformRule> rules, DeviceDescription deviceDescription, DrawingDocument project)
        {
            if (project == null) 
                throw new ArgumentNullException(nameof(project));

            // The project has the new description before the rules run, so the library they rebuild shows the new device's elements.
            project.DeviceDescription = deviceDescription;
            foreach (var rule in rules)
            {
                rule.Run(deviceDescription);
            }

            project.IsModified = true;
            ((HistoryManager)project.GetServiceOfType(typeof(HistoryManager)))?.Reset();
        }
    }
}

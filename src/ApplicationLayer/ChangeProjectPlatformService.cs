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

            // Rules run against the new description before it is assigned to the project.
            foreach (var rule in rules)
            {
                rule.Run(deviceDescription);
            }

            project.DeviceDescription = deviceDescription;
            project.IsModified = true;
            ((HistoryManager)project.GetServiceOfType(typeof(HistoryManager)))?.Reset();
        }
    }
}

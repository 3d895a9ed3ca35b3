/*
 * Keeps an in-memory map from device template ids to template file names, which callers can check,
 * add to, remove from or clear.
 */
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    public sealed class DeviceTemplateRepository : IDeviceTemplateRepository
    {
        /// <summary>
        /// Keyed by template id, so each id maps to exactly one file name.
        /// </summary>
        private readonly Dictionary<Guid, string> _deviceTemplates;

        public DeviceTemplateRepository()
        {
            _deviceTemplates = new Dictionary<Guid, string>();
        }

        public bool ContainsTemplate(Guid templateId)
        {
            return _deviceTemplates.ContainsKey(templateId);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the id is already present, so callers should
        /// check ContainsTemplate first.
        /// </summary>
        public void AddTemplate(Guid templateId, string templateFileName)
        {
            _deviceTemplates.Add(templateId, templateFileName);
        }

        public void RemoveTemplate(Guid templateId)
        {
            // Removing an id that is not present does nothing.
            _deviceTemplates.Remove(templateId);
        }

        public void RemoveAllTemplates()
        {
            _deviceTemplates.Clear();
        }
    }
}

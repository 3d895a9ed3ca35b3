/*
 * Pauses every registered service and later resumes each one with the status its pause returned.
 * The statuses are kept in _serviceStatuses between the two calls.
 */
using System.Collections.Generic;
using System.Linq;
using Nevron.Dom;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.Services;

/// <summary>
/// Управляет сервисом окна элемента панели инструментов
/// </summary>
public sealed class ControlServiceManager : NServiceManager
{
    private readonly Dictionary<INService, ServiceStatus> _serviceStatuses;

    public ControlServiceManager()
    {
        _serviceStatuses = new Dictionary<INService, ServiceStatus>();
    }

    public override void PauseAllServices()
    {
        // Services already in the dictionary are skipped, so a second pause before a resume
        // neither pauses them again nor overwrites their saved status.
        foreach (INService item in Services.Except(_serviceStatuses.Keys))
            _serviceStatuses.Add(item, item.PauseEx());
    }

    public override void ResumeAllServices()
    {
        foreach (KeyValuePair<INService, ServiceStatus> item in _serviceStatuses)
            item.Key.ResumeEx(item.Value);

        // Clearing lets the next pause record fresh statuses. A resume with nothing paused does
        // nothing.
        _serviceStatuses.Clear();
    }
}

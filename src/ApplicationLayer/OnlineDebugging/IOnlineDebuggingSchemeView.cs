/*
 * View side of online debugging for a scheme, combining view, service-provider, document-container
 * and message-display roles. It supplies its visible client rectangle, switches into and out of
 * online debugging mode, attaches to and detaches from the debug program, and builds and compiles
 * the user program item under cancellation.
 */
using System.Drawing;
using Nevron.Diagram;
using Nevron.Dom;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public interface IOnlineDebuggingSchemeView : INView, INServiceProvider, IDocumentContainer, IShowingMessage
{
    Rectangle GetVisibleClientRectangle();
    /// <summary>
    /// Redraws the view with the values read last.
    /// </summary>
    void Refresh();
    void EnableOnlineDebuggingMode(ProgramItem programItem,
        AllowedOnlineDebugMode startedOnlineDebugMode,
        DebuggingSettingsViewModel debuggingSettingsViewModel,
        IDomainEventHandler<StFunctionBuildingStartedEvent> stFunctionBuildingEventHandler);
    void DisableOnlineDebuggingMode();
    Task AttachToDebugProgram(CancellationToken token);
    void DetachFromDebugProgram();
    /// <summary>
    /// Its ProgramItem result is the same type that CompilePrograms and EnableOnlineDebuggingMode
    /// accept.
    /// </summary>
    Task<ProgramItem> CreateUserPrograms(CancellationToken cancellationToken);

    Task CompilePrograms(ProgramItem programItem, CancellationToken token);
}

/*
 * Service for online debugging of a drawing: attaching to and detaching from the device program,
 * updating the current command block after a delay, and leaving debug mode.
 */
using Nevron.Dom;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public interface IDrawingOnlineDebuggingService : INService
{
    Task UpdateCurrentCommandBlock(IOnlineDebuggingSchemeView drawingView, int delayMs);
    Task AttachToDeviceProgram(IOnlineDebuggingSchemeView drawingView, CancellationToken token);
    void DetachFromDeviceProgram();
    void DisableDebugMode();
}

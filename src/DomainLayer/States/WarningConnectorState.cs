/*
 * Singleton connector state for warnings: selecting applies the warning selection stroke.
 * Deselecting applies a Clone of the shared warning stroke style rather than the shared object
 * itself. Clone returns the same instance.
 */
namespace ProgramRelayFBD.DomainLayer.States;

using System;

using Nevron.Diagram;
using Nevron.GraphicsCore;

internal sealed class WarningConnectorState : IConnectorState, ICloneable
{
    private static readonly IConnectorState _instance = new WarningConnectorState();

    public static IConnectorState Instance => _instance;

    private WarningConnectorState()
    {
    }

    public void HandleSelect(NStyleableElement connector) =>
        NStyle.SetStrokeStyle(connector, NativeMethods.WarningSelectionStrokeStyle);

    public void HandleDeselect(NStyleableElement connector) =>
        NStyle.SetStrokeStyle(connector, (NStrokeStyle?)NativeMethods.WarningStrokeStyle.Clone());

    public object Clone() => _instance;
}

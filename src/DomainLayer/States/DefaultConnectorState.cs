/*
 * Stateless singleton connector state: selecting sets the highlight stroke style and deselecting
 * sets the stroke style to null. Clone returns the shared instance, not a new object.
 */
namespace ProgramRelayFBD.DomainLayer.States;

using System;

using Nevron.Diagram;
using Nevron.GraphicsCore;

internal sealed class DefaultConnectorState : IConnectorState, ICloneable
{
    private static readonly IConnectorState _instance = new DefaultConnectorState();

    public static IConnectorState Instance => _instance;

    private DefaultConnectorState()
    {
    }

    public void HandleSelect(NStyleableElement connector) =>
        NStyle.SetStrokeStyle(connector, NativeMethods.StyleHighlight);

    public void HandleDeselect(NStyleableElement connector) =>
        NStyle.SetStrokeStyle(connector, null);

    public object Clone() => _instance;
}

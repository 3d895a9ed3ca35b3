/*
 * Provides a connector-creation tool that refuses three kinds of link: one starting from an input
 * that already has a plug, one ending on a wired input or on a port of the same type as the start
 * port, and one released outside the view. HighlightPorts records the current port pair and
 * whether it is ready, and ValidateToPort later reads that state. EnableOrDisableByNearestPort
 * turns the tool on when a port is near and off when none is, but never toggles it while a drag is
 * active.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using System;

/// <summary>
/// Connector tool that rejects invalid links: an occupied input, same-type ports or a release
/// outside the view.
/// </summary>
public abstract class BaseCreateConnectorTool : NCreateConnectorTool
{
    private const float MAX_DISTANCE = 3;
    /// <summary>
    /// True only when two non-null, distinct ports are highlighted; the same-type check in
    /// ValidateToPort applies only then.
    /// </summary>
    [NonSerialized] protected bool isReadyConnect;
    [NonSerialized] protected PortConnection fromPort;
    [NonSerialized] protected PortConnection toPort;

    /// <summary>
    /// A null port disables the tool and clears the highlight, but only if the tool is enabled and
    /// not mid-drag. A non-null port enables it only if it is disabled and inactive.
    /// </summary>
    public void EnableOrDisableByNearestPort(NPort port)
    {
        var wasEnabled = Enabled;
        if (port is null)
        {
            if (!wasEnabled)
            {
                return;
            }
            if (IsActive)
            {
                return;
            }

            HighlightPort(null);
            Enabled = false;
            return;
        }

        if (wasEnabled || IsActive)
        {
            return;
        }

        Enabled = true;
    }

    protected sealed override void HighlightPorts(NPort port1, NPort port2)
    {
        isReadyConnect = port1 != null && port2 != null && !port1.Equals(port2);
        // Becomes null when the highlighted port is not a PortConnection, which also switches off
        // the same-type check.
        fromPort = port1 as PortConnection;
        toPort = port2 as PortConnection;
        base.HighlightPorts(port1, port2);
    }

    internal void HighlightPort(NPort port)
    {
        // Calls the base directly, so the recorded pair and isReadyConnect keep their last values.
        base.HighlightPorts(port, null);
    }

    protected sealed override bool ValidateFromPort(NPort port)
    {
        // An input that already has a plug cannot start another connection; an output may feed several.
        if (port is null || ((PortConnection)port).TypePort == PortType.Input && port.Plugs?.Count > 0)
        {
            return false;
        }

        return base.ValidateFromPort(port);
    }

    protected sealed override bool ValidateToPort(NPort port)
    {
        // The mouse position is compared in device coordinates with the view bounds, so a release
        // outside the view never connects.
        var rect = View.Bounds;
        var documentPos = Controller.MouseInfo.DevicePoint;
        if (!rect.Contains(documentPos.Round().ToPoint()))
        {
            return false;
        }

        if (port is PortConnection currentPort)
        {
            var isWiredInput = currentPort.TypePort == PortType.Input && currentPort.Plugs?.Count > 0;
            bool isDuplicateFromPortType;
            // For example, dragging from an output onto another output is rejected, and so is an
            // input onto an input.
            isDuplicateFromPortType = isReadyConnect && fromPort is not null && fromPort.TypePort == currentPort.TypePort;
            if (isWiredInput || isDuplicateFromPortType) 
            {
                return false;
            }
        }

        return base.ValidateToPort(port);
    }
}

/*
 * Provides a pan tool that pans while the mouse button is held. Activating it aborts any connector
 * drag in progress, and EnabledChanged is raised only on real changes.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

using System;
using System.Linq;
using Nevron.Diagram.WinForm;


internal sealed class MyPanTool : NPanTool
{
    public event EventHandler EnabledChanged;

    public MyPanTool()
    {
        StartMouseEvent = MouseEvent.MouseDown;
        EndMouseEvent = MouseEvent.MouseUp;
    }

    public override void Activate()
    {
        // Only the first BaseCreateConnectorTool in the controller's tools is checked. An active
        // one is aborted so panning cannot leave a half-drawn connector.
        var createTool = View.Controller.Tools.OfType<BaseCreateConnectorTool>().FirstOrDefault();
        if (createTool is not null && createTool.IsActive)
        {
            createTool.Abort();
        }
        base.Activate();
    }

    public override bool Enabled
    {
        get => base.Enabled;
        set
        {
            // Setting the current value again raises no event.
            if (Enabled == value)
            {
                return;
            }

            base.Enabled = value;
            EnabledChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

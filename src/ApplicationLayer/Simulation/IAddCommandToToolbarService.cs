/*
 * Adds a command, identified by Guid, with tooltip and image to a form view's simulation toolbar.
 */
using System;
using System.Drawing;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public interface IAddCommandToToolbarService
{
    void AddToSimulationToolbar(Guid commandUId, string tooltipText, Image image, IFormView formView);
}

/*
 * Shows a modal firmware form with the given title and content, runs the caller's action on that
 * form when its load event fires, and returns the dialog result before the form is disposed.
 */
using System;
using System.Windows.Forms;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.Views;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public class ShowProgrammingViewService : IShowProgrammingViewService
{
    public DialogResult ShowDialog(string text, string content, Action<IProgrammingView> showAction, IWin32Window owner)
    {
        using FirmwareForm firmwareForm = new()
        {
            Text = text,
            Content = content
        };
        firmwareForm.SubscribeToLoadEvent((_, _) => showAction(firmwareForm));
        return firmwareForm.ShowDialog(owner);
    }
}

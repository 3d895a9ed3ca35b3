/*
 * A page that exposes variable commands and updates their status from a command collection.
 */
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Managers;
using System.Collections.Generic;

namespace ProgramRelayFBD
{
    public interface IVariablesCommandsPage
    {
        IEnumerable<NCommand> VariablesCommands { get; }
        void UpdateCommandsStatus(CommandCollection collection);
    }
}

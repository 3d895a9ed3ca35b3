/*
 * Supplies the one "edit variable" command for a variable list's context menu. A click asks the
 * selection service to select the clicked variable in the current document. An
 * OperationCanceledException raised by that call is swallowed, so backing out of the selection
 * shows no error.
 */
using System;
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer
{
    internal sealed class EditVariableListContextMenuToolState : IVariableListContextMenuToolState
    {
        private EditVariableListContextMenuToolState() { }

        /// <summary>
        /// Single instance sealed class
        /// </summary>
        public static IVariableListContextMenuToolState Instance { get; } = new EditVariableListContextMenuToolState();

        public IEnumerable<NCommand> GetContextCommands(BaseVariableInfo info, ISelectVariableService service)
        {
            var editTypeVariable = new NCommand(new NCommandProperties
            {
                Text = Resources.EditVariable,
                ImageInfo = { Image = Resources.VariablesTable_16 }
            });
            // The handler captures info and service, so the command always acts on the variable
            // the menu was built for, even when it is clicked later.
            editTypeVariable.Click += (sender, args) =>
            { 
                try
                {
                    service.SelectVariableFromCurrentDocument(info, string.Empty,null,null);
                }
                catch (OperationCanceledException)
                {
                    // ignored
                }
            };
            // The method is an iterator, so the command is created only when the caller enumerates
            // the result.
            yield return editTypeVariable;
        }
    }
}

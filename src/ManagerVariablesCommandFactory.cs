/*
 * Builds the Nevron NCommand objects offered for the variables table: show or edit references,
 * delete, create (Ctrl+N), duplicate (Ctrl+D) and save to file. Each factory sets the text,
 * tooltip, shortcut and icon and attaches a Click handler; create, duplicate and save only call
 * the delegate they are given, while delete runs DeleteVariable against the page's grid and the
 * variables controller. The handlers capture their arguments, so the objects passed in must stay
 * valid for as long as the command can be clicked.
 */
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using System;
using ProgramRelayFBD.Properties;
using System.Windows.Forms;
using Owen.ProgrammableRelay;
using ExternalResources = Owen.ExternalInterfaces.Properties.Resources;

namespace ProgramRelayFBD
{
    internal sealed class ManagerVariablesCommandFactory
    {
        internal static NCommand GetVariableReferencesCommand(IVariableDescriptor variableDescriptor, IWin32Window owner, IVariableReferenceService variableReferenceService, bool allowEdit = false)
        {
            var command = new NCommand(new NCommandProperties { Text = Resources.ShowVariableRefs });
            command.Properties.ImageInfo.Image = Resources.Reference_16;
            command.Click += (o, args) =>
            {
                // allowEdit chooses at click time between the editable references dialog and the
                // read-only list.
                if (allowEdit)
                {
                    variableReferenceService.Edit(variableDescriptor, Resources.VariableRefsListText, owner, null);
                    return;
                }

                variableReferenceService.Show(variableDescriptor, Resources.VariableRefsListText, owner, null);
            };

            return command;
        }

        internal static NCommand GetDeleteCommand(DrawingDocument document, IVariablesTablePage page, BaseVariablesController variablesController, IVariableReferenceService variableReferenceService)
        {
            // The Delete key is the shortcut; this command is built without TooltipShortcut,
            // unlike create and duplicate.
            var command = new NCommand(new NCommandProperties
            {
                Text = Resources.String637,
                TooltipHeading = true,
                TooltipImage = true,
                TooltipText = Resources.String637,
                Shortcut = new NShortcut(Keys.Delete, Keys.None)
            });
            command.Properties.ImageInfo.Image = ExternalResources.Delete_16;
            command.Click += (o, args) => DeleteVariable(document, page, variablesController, variableReferenceService);

            return command;
        }

        internal static NCommand GetAddCommand(Action add)
        {
            var command = new NCommand(new NCommandProperties
            {
                Text = Resources.CreateVariable,
                TooltipHeading = true,
                TooltipImage = true,
                TooltipShortcut = true,
                TooltipText = Resources.CreateNewVariable,
                Shortcut = new NShortcut(Keys.N, Keys.Control)
            });
            command.Properties.ImageInfo.Image = ExternalResources.AddVar_16;
            command.Click += (o, args) => add();

            return command;
        }

        internal static NCommand GetDuplicateCommand(Action duplicate)
        {
            var command = new NCommand(new NCommandProperties
            {
                Text = Resources.DuplicateVariable,
                TooltipHeading = true,
                TooltipImage = true,
                TooltipShortcut = true,
                TooltipText = Resources.DuplicateVariable,
                Shortcut = new NShortcut(Keys.D, Keys.Control)
            });
            command.Properties.ImageInfo.Image = ExternalResources.Clone_16;
            command.Click += (o, args) => duplicate();

            return command;
        }

        /// <summary>
        /// Removes the variable of the first selected row only, after its references are gone, then
        /// keeps a selection at the same position.
        /// </summary>
        private static void DeleteVariable(DrawingDocument document, IVariablesTablePage page, BaseVariablesController variablesController, IVariableReferenceService variableReferenceService)
        {
            var dataGrid = page.GetDataGrid();
            var selectedRows = dataGrid.SelectedRows;

            if (selectedRows.Count == 0)
                return;

            // The index is taken before the row is removed so the next selection can reuse it.
            int rowIndex = dataGrid.Rows.IndexOf(selectedRows[0]);
            BaseVariableInfo info = ((VariableInfoBaseDecorator)selectedRows[0].DataBoundItem).InfoVariable;

            // A referenced variable opens the reference editor asking the user to remove every
            // reference; the check is repeated after it closes and deletion stops if any reference
            // remains.
            if (VariableWithAnyReferenceSpecification.Instance.IsSatisfied(info))
            {
                variableReferenceService.Edit(info, ExternalResources.ShouldRemoveAllReferences, page as IWin32Window, null);

                if (VariableWithAnyReferenceSpecification.Instance.IsSatisfied(info))
                    return;
            }

            variablesController.RemoveVariable(info);
            document.IsModified = true;
            dataGrid.Rows.RemoveAt(rowIndex);

            int rowCount = dataGrid.RowCount;

            // Selects the row that moved into the deleted slot, or the new last row: deleting
            // index 4 of 5 leaves 4 rows, so index 3 is selected; an emptied grid selects nothing.
            if (rowIndex >= rowCount)
                rowIndex = rowCount - 1;

            if (rowCount > 0)
                dataGrid.Rows[rowIndex].Selected = true;
        }

        /// <summary>
        /// No shortcut is assigned to saving.
        /// </summary>
        internal static NCommand GetSaveToFileCommand(Action saveVariablesToFile)
        {
            var command = new NCommand(new NCommandProperties
            {
                Text = Resources.SaveVariablesToCsv,
                TooltipHeading = true,
                TooltipImage = true,
                TooltipShortcut = true,
                TooltipText = Resources.SaveVariablesToCsv
            });
            command.Properties.ImageInfo.Image = Resources.ExportFromLibrary_16;
            command.Click += (o, args) => saveVariablesToFile();

            return command;
        }
    }
}

/*
 * Switches the active document into and out of the execution-order display. Show takes the first
 * checked subcommand's ID as the group order, pauses modification tracking, shows the order,
 * restores the earlier modified flag and disables copy and paste. Hide reverses this: it hides the
 * given layer, resumes tracking, requests a program update, refreshes the title and re-enables
 * copy and paste. The two calls are meant to be used as a pair.
 */
using System;
using System.Linq;
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class ShowOrderExecutionService
    {
        public void Show(DrawingDocument activeDocument, NCommand orderCommand)
        {
            if (activeDocument == null)
            {
                throw new ArgumentNullException(nameof(activeDocument));
            }

            // If several subcommands are checked the first wins; if none is checked the result is
            // None.
            GroupOrder selectedOrder = orderCommand.Commands.OfType<NCommand>()
               .Where(item => item.Checked)
               .Select(item => (GroupOrder)Enum.ToObject(typeof(GroupOrder), item.Properties.ID))
               .DefaultIfEmpty(GroupOrder.None)
               .First();

            if (selectedOrder == GroupOrder.None)
            {
                throw new OrderExecutionNotSelectedException(Resources.String328);
            }

            // Pausing tracking and restoring the saved flag keep the display switch from marking
            // the document modified.
            activeDocument.GetServiceOfType(typeof(ModifiedService)).Pause();
            bool isModified = activeDocument.IsModified;
            activeDocument.ShowOrderExecution(selectedOrder);
            activeDocument.IsModified = isModified;
            (activeDocument.GetMainView() as DrawingView)?.DisableCopyPasteTool();
        }

        public void Hide(DrawingDocument activeDocument, NLayer layer, IUpdateUserProgramService updateUserProgram, IMainPresenter mainPresenter)
        {
            if (activeDocument == null)
            {
                throw new ArgumentNullException(nameof(activeDocument));
            }

            activeDocument.HideOrderExecution(layer);
            (activeDocument.GetServiceOfType(typeof (ModifiedService))??throw new InvalidOperationException()).Resume();
            updateUserProgram.SetNeedUpdateProgram();
            mainPresenter.UpdateTitleDocument(activeDocument);
            (activeDocument.GetMainView() as DrawingView)?.EnableCopyPasteTool();
        }
    }
}

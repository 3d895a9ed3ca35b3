/*
 * Shows the references of a variable in a modal tool window. Show opens it read-only and Edit
 * opens it editable, and both go through one private Show. The window hosts a presenter-backed
 * view built from the references, optionally filtered. While the window is open, a domain event
 * handler removes from the variable any reference reported as reset. A single shared instance is
 * exposed through Instance.
 */
using System;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Views;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace ProgramRelayFBD.InfrastructureLayer;

internal sealed class ShowVariableReferencesService : IVariableReferenceService
{
    /// <summary>
    /// The private constructor means the only instance is the static Instance.
    /// </summary>
    private ShowVariableReferencesService()
    {
    }
    #region Implementation of IVariableReferenceService

    /// <inheritdoc />
    public System.Windows.Forms.DialogResult Show(IVariableDescriptor variableInfo, string displayedText, IWin32Window owner, Func<BaseReferenceToVariableDescriptor, bool> referenceFilter = null)
    {
        return Show(variableInfo, displayedText, owner, false, referenceFilter);
    }

    /// <inheritdoc />
    public System.Windows.Forms.DialogResult Edit(IVariableDescriptor variableInfo, string displayedText, IWin32Window owner, Func<BaseReferenceToVariableDescriptor, bool> referenceFilter = null)
    {
        return Show(variableInfo, displayedText, owner, true, referenceFilter);
    }
    #endregion
    private System.Windows.Forms.DialogResult Show(IVariableDescriptor variableInfo, string displayedText, IWin32Window owner, bool allowEdit, Func<BaseReferenceToVariableDescriptor, bool> referenceFilter = null)
    {
        // A fixed tool window 450 pixels wide, centred on its owner and kept out of the taskbar;
        // the title places the variable name into a resource format string.
        var form = new NForm
        {
            ShowIcon = false,
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow,
            MaximizeBox = false, 
            ShowInTaskbar = false,
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent,
            Width = 450, // Не стал выносить в файл ресурсов, т.к. в будущем, если придется перейти на другой дизайн, этот параметр можно будет просто удалить.
            Text = string.Format(Resources.RefsCollectorTitle, variableInfo.NameVariable)
        };
	    
        using (form)
        {
            // Without a filter, all references are passed. Otherwise Where is lazy and runs when
            // the presenter enumerates the sequence.
            var references = referenceFilter == null ? variableInfo.GetReferences() : variableInfo.GetReferences().Where(referenceFilter);
            // The close command lets the presenter close the window, which ends ShowDialog.
            var presenter = new VariableReferenceCollectorPresenter(references, displayedText, 
                                new ActionCommand(form.Close));

            var view = new VariableReferenceCollectorView(presenter, allowEdit)
            { 
                Dock = System.Windows.Forms.DockStyle.Fill
            };
            form.Controls.Add(view);
            // Disposing the form also disposes the view, so the view does not outlive the dialog.
            form.Disposed += delegate
            {
                view.Dispose();
            };

            // The handler is registered only while the dialog is open. The using block disposes
            // the registration when ShowDialog returns, so later resets do not touch this
            // variable.
            using (DomainEvents.RegisterHandler<VariableReferenceWasReseted>(@event => variableInfo.RemoveVariableReference(@event.Reference)))
            {
                return form.ShowDialog(owner);
            }
	    }
    }

    /// <summary>
    /// Created once, when the type is initialised.
    /// </summary>
    public static IVariableReferenceService Instance { get; } = new ShowVariableReferencesService();
}

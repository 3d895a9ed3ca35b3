/*
 * Runs a synchronous or asynchronous operation while a progress form is shown over an owner
 * control. The form is bound to the given progress view model and its cancel button is disabled.
 * When the parent window is hidden, the operation runs directly with no form. Async work is
 * awaited through WithAggregatedExceptions.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using ProgramRelayFBD.Annotations;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Views;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public class ShowProgressForm : IShowProgressForm
{
    private readonly IFormView _parentForm;
    private readonly Control _owner;

    public ShowProgressForm([NotNull] IFormView parentForm, Control owner = null)
    {
        _parentForm = parentForm;
        // Without an explicit owner, the progress form is owned by the parent's window.
        _owner = owner ?? _parentForm.Window;
    }

    public void Show(ProgressViewModel progressViewModel, string title, Action action)
    {
        // With a hidden parent there is no form to show, so the action runs on its own.
        if (!_parentForm.Window.Visible)
        {
            action();
            return;
        }

        using ProgressForm progressForm = new(progressViewModel)
        {
            Text = title,
            IsCancelButtonEnabled = false
        };
        // Show is modeless, so it returns at once and the action runs while the form is open. The
        // using declaration closes the form when the method exits, including when the action
        // throws.
        progressForm.Show(_owner);
        action();
    }

    public async Task Show(ProgressViewModel progressViewModel, string title, Func<Task> func)
    {
        if (!_parentForm.Window.Visible)
        {
            await func().WithAggregatedExceptions();
            return;
        }

        using ProgressForm progressForm = new(progressViewModel)
        {
            Text = title,
            IsCancelButtonEnabled = false
        };
        progressForm.Show(_owner);
        await func().WithAggregatedExceptions();
    }

    public async Task<TResult> Show<TResult>(ProgressViewModel progressViewModel, string title, Func<Task<TResult>> func)
    {
        if (!_parentForm.Window.Visible)
            return await func().WithAggregatedExceptions();

        using ProgressForm progressForm = new(progressViewModel)
        {
            Text = title,
            IsCancelButtonEnabled = false
        };
        progressForm.Show(_owner);
        return await func().WithAggregatedExceptions();
    }
}

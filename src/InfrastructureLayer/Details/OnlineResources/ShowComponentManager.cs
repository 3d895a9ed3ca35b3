using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.PresentationLayer.Views;

namespace ProgramRelayFBD.InfrastructureLayer.Details.OnlineResources
{
    /// <summary>
    /// Shows the component manager window, with the online and library tabs and the operation log,
    /// as a dialog of the main window.
    /// </summary>
    public sealed class ShowComponentManager
    {
        /// <summary>
        /// The main presenter is the one whose project the components are imported into; the
        /// manager presenter already holds the import service that works on it, so the window
        /// needs nothing more from it.
        /// </summary>
        public void Show(FormPresenter mainPresenter, ComponentManagerPresenter presenter, HidingOuputLogPresenter logPresenter, IWin32Window owner)
        {
            using (var logControl = CreateLogControl(logPresenter))
            using (var form = new ComponentManagerForm(presenter, logControl))
            {
                form.ShowDialog(owner);
            }
        }

        /// <summary>
        /// The log is a read-only text that follows the log presenter's text (through its change notice, which
        /// Mono's data bindings do not follow).
        /// </summary>
        private static Control CreateLogControl(HidingOuputLogPresenter logPresenter)
        {
            var textBox = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                Text = logPresenter.LogText
            };
            System.ComponentModel.PropertyChangedEventHandler onChanged = (_, e) =>
            {
                if (e.PropertyName == nameof(HidingOuputLogPresenter.LogText))
                    textBox.Text = logPresenter.LogText;
            };
            logPresenter.PropertyChanged += onChanged;
            textBox.Disposed += (_, _) => logPresenter.PropertyChanged -= onChanged;
            return textBox;
        }
    }
}

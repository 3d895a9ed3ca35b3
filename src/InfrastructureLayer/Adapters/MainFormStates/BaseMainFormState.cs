/*
 * Base for the main form's state objects. Most hooks are virtual and do nothing by default, so a
 * derived state overrides only the transitions it reacts to. The two task-returning hooks hand
 * back an already completed task, so callers can await them on any state. Property selection
 * formats the title and then pushes the object and the title into a property grid.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Linq;
using Owen.ExternalInterfaces;
using Nevron.Diagram.WinForm;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates
{
    public abstract class BaseMainFormState
    {
        internal virtual void OnActiveViewChanged(IFormView formView)
        {
        }

        internal virtual Task HandleSwitchModeSimulator(ProgramRelayFBD.PresentationLayer.Form1 form)
        {
            // A completed task, so awaiting this default finishes at once.
            return Task.FromResult(false);
        }

        internal virtual void HandleEnableOnlineDebugMode(IFormView form)
        {
        }

        internal virtual void HandleDisableOnlineDebugMode(IFormView form)
        {
        }

        internal void HandleSelectProperty(PropertyGrid grid, string title, object obj)
        {
            SelectProperty(grid, GetElementPropertyGridTitle(title), obj);
        }

        internal virtual Task ResetState(ProgramRelayFBD.PresentationLayer.Form1 form)
        {
            return Task.FromResult(false);
        }

        internal string GetElementPropertyGridTitle(string title)
        {
            return string.Format(Owen.ExternalInterfaces.Properties.Resources.String5, title);
        }

        /// <summary>
        /// Returns early when both the object and the title already match, so selecting the same
        /// element again leaves the grid and its splitter untouched. Otherwise the splitter is
        /// moved to 150 through the grid's non-public gridView field. If that field is not found,
        /// only the selection and the title change.
        /// </summary>
        protected static void SelectProperty(PropertyGrid grid, string title, object obj)
        {
            if (grid == null)
                throw new ArgumentNullException(nameof(grid));
            if (Equals(obj, grid.SelectedObject) && string.Equals(title,
                grid.Text, StringComparison.CurrentCulture))
                return;
            grid.SelectedObject = obj;
            grid.Text = title;
            var prop = grid.GetType().GetField("gridView", BindingFlags.NonPublic | BindingFlags.Instance);
            if (prop != null)
            {
                var sender = prop.GetValue(grid);
                sender.GetType().InvokeMember("MoveSplitterTo", BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance, null, sender, new object[] { 150 });
            }
        }

        protected void SetLibraryBrowserEnabled(bool enabled, ProgramRelayFBD.PresentationLayer.Form1 form)
        {
            // Cast throws if any band is not an NLibraryGroup.
            var bands = form.libraryBrowser.Bands.Cast<NLibraryGroup>();
            foreach (var band in bands)
                band.View.Enabled = enabled;
        }
    }
}

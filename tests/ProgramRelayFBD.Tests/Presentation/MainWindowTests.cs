using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.PresentationLayer;
using Xunit;

using static ProgramRelayFBD.Tests.Presentation.MainWindowSteps;

namespace ProgramRelayFBD.Tests.Presentation
{
    /// <summary>
    /// The start: the program's Main builds the main window through its own bindings; the window opens and loads the
    /// device targets (it stays disabled until then). File > New then runs as the user runs it: the device picker is
    /// answered with OK, and the new project's scheme gets the device's inputs. The plug-in manager, closed with no
    /// change, asks for no restart. The window closes through its own closing path.
    /// </summary>
    public class MainWindowTests
    {
        [Fact]
        public void Main_OpensTheMainWindow_WhereFileNewCreatesAProject_AndCloses()
        {
            Exception? error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)!
                        .Invoke(null, new object[] { new[] { "/hide" } });
                }
                catch (Exception exception)
                {
                    error = exception;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            var form = WaitFor(() => Program.MainForm is { IsHandleCreated: true } main ? main : null);
            T OnForm<T>(Func<T> read) => (T)form.Invoke(read);
            WaitFor(() => OnForm(() => form.Enabled) ? form : null);

            NewProject(form);
            var inputs = OnForm(() => form.GetProjectDocument().Descendants(null, -1).OfType<BaseElementInput>().Count());

            // Plugins > the plug-in manager, closed with OK: no add-on was changed, so no restart is asked.
            var plugins = (NCommand)typeof(Form1).GetField("_pluginsCommand", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(form);
            var clicked = false;
            form.BeginInvoke(new Action(() => { plugins.PerformClick(); clicked = true; }));
            var manager = WaitFor(() => OnForm(() => Application.OpenForms.Cast<Form>().FirstOrDefault(item => item.Text == "Add-ons")));
            form.BeginInvoke(new Action(() => manager.DialogResult = DialogResult.OK));
            var prompts = WaitFor(() => OnForm(() => Application.OpenForms.Cast<Form>().Where(item => item.GetType().Name == "MessageBoxForm").ToList()
                is var open && (clicked || open.Count > 0) ? open : null));
            prompts.ForEach(prompt => form.BeginInvoke(new Action(() => prompt.DialogResult = DialogResult.No)));
            WaitFor(() => OnForm(() => clicked ? form : null));

            form.BeginInvoke(new Action(form.Close));
            Assert.True(thread.Join(TimeSpan.FromMinutes(1)), "the main window did not close");
            Assert.Null(error);
            Assert.True(inputs > 0, "the new project's scheme has no inputs");
            Assert.Empty(prompts);
        }
    }
}

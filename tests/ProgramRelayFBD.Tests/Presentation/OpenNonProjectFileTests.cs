using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

using static ProgramRelayFBD.Tests.Presentation.MainWindowSteps;

namespace ProgramRelayFBD.Tests.Presentation
{
    /// <summary>
    /// The start with a file that is not a project as its argument: the program's Main opens it as File > Open does, and
    /// its failure is reported in a message that names the file (the report goes through the analytics that the start
    /// initialises), after which the main window closes as usual. Runs in a process of its own, as the main window's test.
    /// </summary>
    public class OpenNonProjectFileTests
    {
        [Fact]
        public void Main_WithAFileThatIsNotAProject_ReportsItInAMessage()
        {
            var file = Path.Combine(Path.GetTempPath(), "not-a-project-" + Guid.NewGuid() + ".owle");
            File.WriteAllText(file, "not a project");
            // An argument that begins with '/' is a switch, so the file is given relative to the working folder.
            var argument = Uri.UnescapeDataString(new Uri(Environment.CurrentDirectory + Path.DirectorySeparatorChar).MakeRelativeUri(new Uri(file)).ToString());
            Exception? error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)!
                        .Invoke(null, new object[] { new[] { "/hide", argument } });
                }
                catch (Exception exception)
                {
                    error = exception;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            try
            {
                var form = WaitFor(() => Program.MainForm is { IsHandleCreated: true } main ? main : null);
                T OnForm<T>(Func<T> read) => (T)form.Invoke(read);
                var message = WaitFor(() => OnForm(() => Application.OpenForms.Cast<Form>().FirstOrDefault(item => item.GetType().Name == "MessageBoxForm")));
                var texts = OnForm(() => Texts(message).ToList());
                form.BeginInvoke(new Action(() => message.DialogResult = DialogResult.OK));
                WaitFor(() => OnForm(() => message.IsDisposed && form.Enabled) ? form : null);

                form.BeginInvoke(new Action(form.Close));
                Assert.True(thread.Join(TimeSpan.FromMinutes(1)), "the main window did not close");
                Assert.Null(error);
                Assert.Contains(texts, text => text.Contains(Path.GetFileName(file)));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}

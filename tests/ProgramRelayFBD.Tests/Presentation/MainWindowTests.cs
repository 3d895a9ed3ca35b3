using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Ninject;
using ProgramRelayFBD.DI_Inject_Modules;
using ProgramRelayFBD.PresentationLayer;
using Xunit;

namespace ProgramRelayFBD.Tests.Presentation
{
    /// <summary>
    /// The start: the program's own bindings build the main window with its presenter; it opens, loads the device
    /// targets (it stays disabled until then) and closes through its own closing path. Each menu entry shows its own
    /// shortcut, though other entries of the same command give another.
    /// </summary>
    public class MainWindowTests
    {
        [Fact]
        public void Kernel_BuildsTheMainWindow_WhichOpensLoadsAndCloses()
        {
            Exception? error = null;
            var closed = false;
            string? newShortcut = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using var kernel = new StandardKernel(new MainInjectModule(new[] { "/hide" }));
                    var form = kernel.Get<Form1>();
                    Assert.Same(form, kernel.Get<Form1>());
                    Assert.NotNull(form.Presenter);
                    var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += (_, _) =>
                    {
                        if (!form.Enabled)
                            return;
                        timer.Stop();
                        newShortcut = form.Controls.OfType<ToolStrip>().SelectMany(s => s.Items.OfType<ToolStripMenuItem>())
                            .SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).First(i => i.Text == "New").ShortcutKeyDisplayString;
                        form.Close();
                    };
                    form.Shown += (_, _) => timer.Start();
                    form.FormClosed += (_, _) => closed = true;
                    Application.Run(form);
                }
                catch (Exception exception)
                {
                    error = exception;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "the main window did not close");

            Assert.Null(error);
            Assert.True(closed);
            Assert.Equal("Ctrl+N", newShortcut);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.DeviceSelection;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.PresentationLayer;

namespace ProgramRelayFBD.Tests.Presentation
{
    /// <summary>Steps that the tests which start the program take in its main window, as a user takes them.</summary>
    internal static class MainWindowSteps
    {
        /// <summary>Waits up to a minute for what the probe finds.</summary>
        public static T WaitFor<T>(Func<T?> probe) where T : class
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromMinutes(1))
            {
                if (probe() is { } result)
                    return result;
                Thread.Sleep(200);
            }
            throw new TimeoutException("the program did not get there in a minute");
        }

        /// <summary>The texts a window shows: its own and those of all its controls.</summary>
        public static IEnumerable<string> Texts(Control control) =>
            new[] { control.Text }.Concat(control.Controls.Cast<Control>().SelectMany(Texts));

        /// <summary>File > New, with the device picker answered OK; returns once the project is made.</summary>
        public static void NewProject(Form1 form)
        {
            T OnForm<T>(Func<T> read) => (T)form.Invoke(read);
            var menuNew = (NCommandContext)typeof(Form1).GetField("menuNew", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(form);
            form.BeginInvoke(new Action(menuNew.Execute));
            var picker = WaitFor(() => OnForm(() => Application.OpenForms.OfType<SelectDevice>().FirstOrDefault()));
            form.BeginInvoke(new Action(() => picker.DialogResult = DialogResult.OK));
            WaitFor(() => OnForm(() => form.Project as OpenedOrCreatedProject));
        }
    }
}

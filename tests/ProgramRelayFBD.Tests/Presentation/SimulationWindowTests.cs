using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Nevron.Diagram;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.PresentationLayer;
using Xunit;

using static ProgramRelayFBD.Tests.Presentation.MainWindowSteps;

namespace ProgramRelayFBD.Tests.Presentation
{
    /// <summary>
    /// Simulation in the main window, as the user runs it: a new project's scheme I1 → TON (3 s) → Q1 enters the simulation
    /// mode, is stopped (reset), and then a cycle above the 3000 ms the timer asks for is set; out of the mode, a clock block's
    /// time is set in its property's drop-down, and the watch list heads its columns; closed back in the mode, the window asks to
    /// save the scheme. Like the main window's own test, it runs in a process of its own.
    /// </summary>
    public class SimulationWindowTests
    {
        [Fact]
        public void CycleSetAfterStop_WarnsOfTheTimerThatLimitsIt_AndAClockBlocksDropDownSetsItsTime()
        {
            var thread = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)!
                .Invoke(null, new object[] { new[] { "/hide" } })) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            var form = WaitFor(() => Program.MainForm is { IsHandleCreated: true } main ? main : null);
            T OnForm<T>(Func<T> read) => (T)form.Invoke(read);
            WaitFor(() => OnForm(() => form.Enabled) ? form : null);
            NewProject(form);

            var view = OnForm(() =>
            {
                var drawingView = (DrawingView)form.GetActiveView();
                var layer = drawingView.Document.ActiveLayer;
                var timer = new ElementTimerTON("TON", FunctionalBlocksDirector.From<ElementTimerTON>());
                timer.Initialize();
                ((ElementTimerTON.PropertyElementTON)timer.Property).TimeImpulse.SetValue("3");
                layer.AddChild(timer);
                Connect(layer, Port(layer.Nodes.OfType<BaseElementInput>().First(), PortType.Output), Port(timer, PortType.Input));
                Connect(layer, Port(timer, PortType.Output), Port(layer.Nodes.OfType<BaseElementOutput>().First(), PortType.Input));
                return drawingView;
            });
            // The simulator's toolbar shows the cycle once the window has been idle, as it has before a user can enter the mode.
            WaitFor(() => OnForm(() => form.comboCycleMs.ControlText) is { Length: > 0 } cycle ? cycle : null);
            OnForm(() => form.Presenter.SwitchSimulationMode(form)).Wait(TimeSpan.FromMinutes(1));
            OnForm(() => form.Presenter.StopSimulation(view)).Wait(TimeSpan.FromMinutes(1));
            var messages = new List<string>();
            var error = OnForm(() => Record.Exception(() => form.Presenter.SetTimeCycle("5000",
                (DrawingSimulationService)view.GetServiceOfType(typeof(DrawingSimulationService)), messages.Add)));

            Assert.Null(error);
            Assert.Contains(messages, message => message.Contains("TON") && message.Contains("3000"));
            OnForm(() => form.Presenter.SwitchSimulationMode(form)).Wait(TimeSpan.FromMinutes(1));
            // A clock block's time set in its property's drop-down is the block's once the drop-down closes, and the box that
            // says it ignores the seconds does: they show as "--".
            var set = new DateTime(2026, 12, 13, 8, 30, 0);
            var timeOn = OnForm(() =>
            {
                var clock = new ElementClock("CLOCK", FB.Clock);
                clock.Initialize();
                var property = ((ElementClock.PropertyElementClock)clock.Property).TimeOn;
                var dropDown = new DropDown(set);
                new ClockEditor().EditValue(dropDown, dropDown, property);
                return (property.Date, Shown: property.ToString());
            });
            Assert.Equal(set, timeOn.Date);
            Assert.EndsWith(":--", timeOn.Shown);
            // The watch list's third column shows each variable's type, and is headed so.
            var typeHeader = OnForm(() => form.Presenter.CreateVariablesWatchView(view).Controls.OfType<DataGridView>().Single()
                .Columns.Cast<DataGridViewColumn>().Single(column => column.DataPropertyName == "VariableType").HeaderText);
            Assert.Equal("Type", typeHeader);
            // The scheme is left unsaved, closed in the simulation mode while a compilation still runs: the save prompt
            // shows and is answered No.
            OnForm(() => form.Presenter.SwitchSimulationMode(form)).Wait(TimeSpan.FromMinutes(1));
            OnForm(() => form.Presenter.RunCompilationTask(async () => { await Task.Delay(1000); return false; }, null));
            var prompts = 0;
            form.BeginInvoke(new Action(form.Close));
            var closing = Stopwatch.StartNew();
            while (!thread.Join(500) && closing.Elapsed < TimeSpan.FromMinutes(1))
            {
                try
                {
                    form.BeginInvoke(new Action(() =>
                    {
                        foreach (var prompt in Application.OpenForms.Cast<Form>().Where(item => item.GetType().Name == "MessageBoxForm").ToList())
                        {
                            prompt.DialogResult = DialogResult.No;
                            prompts++;
                        }
                    }));
                }
                catch (InvalidOperationException)
                {
                    // The window is gone.
                }
            }

            Assert.False(thread.IsAlive, "the main window did not close");
            Assert.True(prompts > 0, "the main window closed without asking to save the scheme");
        }

        /// <summary>
        /// The property grid's drop-down as Mono's closes it: the user sets the date and time in the editor's control and
        /// ticks the seconds off, and the control does not see its focus leave.
        /// </summary>
        private sealed class DropDown : ITypeDescriptorContext, IWindowsFormsEditorService
        {
            private readonly DateTime _set;

            public DropDown(DateTime set) => _set = set;

            public void DropDownControl(Control control)
            {
                ((DateTimePicker)control.Controls["datePicker"]).Value = _set;
                ((DateTimePicker)control.Controls["timePicker"]).Value = _set;
                control.Controls.OfType<CheckBox>().Single(box => box.Text == "Ignore seconds").Checked = true;
            }

            public void CloseDropDown() { }
            public DialogResult ShowDialog(Form dialog) => throw new NotSupportedException();
            public object? GetService(Type serviceType) => serviceType == typeof(IWindowsFormsEditorService) ? this : null;
            public IContainer? Container => null;
            public object? Instance => null;
            public PropertyDescriptor? PropertyDescriptor => null;
            public bool OnComponentChanging() => true;
            public void OnComponentChanged() { }
        }

        private static PortConnection Port(Element element, PortType type) =>
            element.Ports.Nodes.OfType<PortConnection>().First(port => port.TypePort == type);

        private static void Connect(NLayer layer, PortConnection output, PortConnection input)
        {
            var connector = Connector.Factory.Create(new[] { output.Location, input.Location }, output, input, false);
            layer.AddChild(connector);
            connector.ConnectTo(output, input);
        }
    }
}

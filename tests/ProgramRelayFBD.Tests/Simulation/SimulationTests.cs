using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Factories;
using Owen.ProgrammableRelay.Series200;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.Presenters;
using Xunit;

namespace ProgramRelayFBD.Tests.Simulation
{
    /// <summary>
    /// The simulator of a scheme: its service keeps the simulated date and the watch list, and the compiler builds the
    /// scheme's elements at each point of simulated time. A value typed into the watch list is committed before the next
    /// step, and a clock block's output follows the simulated date.
    /// </summary>
    public class SimulationTests
    {
        private readonly SimulatorDateTimeProvider _dates = new();
        private readonly VariablesWatchViewModel _watchList = new();
        private readonly DrawingSimulationService _simulation;
        private readonly ProgramCode _program = new GeneratorDefault(new DefaultGeneratorParametersFactory(new DeviceDescription()), null,
            new DetermineVariableStorageByReferences(), false).CreateProgram();

        public SimulationTests()
        {
            _simulation = new DrawingSimulationService(new DebuggingSettingsViewModel(), _watchList, _dates, null, null);
            _simulation.Start();
        }

        [Fact]
        public void WatchList_RefusesAValueItsVariableCannotTake_AndTheNextStepRuns()
        {
            // As the scheme's container queues a typed value to be committed before the next step.
            _watchList.VariableViewModelValueChanged += (_, row) => _simulation.AddBeforeCompileCommand(new WatchListVariableValueCommitCommand(row));
            var variable = new VariableInfo(VariableType.Int) { IsRetain = true };
            _simulation.SetCurrentProgram(_program);
            _simulation.AddVariablesToWatchList(new[] { variable });
            var row = _watchList.SourceVariables.First(item => item.InfoVariable == variable);

            Assert.Throws<FormatException>(() => row.Value = "on");
            _simulation.ExecuteBeforeCompileCommands(_program);
            row.Value = "7";
            _simulation.ExecuteBeforeCompileCommands(_program);

            Assert.Equal(7, Convert.ToInt32(row.Value));
            Assert.True(row.IsModified);
        }

        [Fact]
        public void WatchListAndOnlineValueEntry_TakeAFloatTypedAsTheProgramShowsIt()
        {
            var variable = new VariableInfo(VariableType.Float) { IsRetain = true };
            _simulation.SetCurrentProgram(_program);
            _simulation.AddVariablesToWatchList(new[] { variable });
            var row = _watchList.SourceVariables.First(item => item.InfoVariable == variable);

            // The program's culture (ru-RU) shows 2.5 as "2,5".
            var shown = 2.5f.ToString(new System.Globalization.CultureInfo("ru-RU"));
            row.Value = shown;
            row.CommitNewValue();

            Assert.Equal(2.5f, row.Value);
            Assert.Equal(BitConverter.GetBytes(2.5f), FbValueViewModel.FromVariable(shown, VariableType.Float, null).GetDebugValue(0, VariableType.Float).Value);
        }

        [Theory]
        [InlineData(false, "07:00=0 08:00=1 17:00=0 03:00=0 08:00=1 13:00=1")]
        [InlineData(true, "07:00=0 08:00=1 17:00=0 00:00=0 03:00=0 08:00=0 13:00=0")]
        public void ClockBlock_SwitchesAtItsTimesOnAndOff_InTheSimulatedDate(bool weekClock, string passes)
        {
            // From 8:00 to 17:00, the week clock on Mondays and Fridays; three cycles of 10 hours from Monday 2 March 2026 at
            // 7:00. The simulator stops at each switching (and the week clock at midnight) within a cycle, as the compiler's
            // step runs it.
            var clock = weekClock ? new ElementClockWeek("CLOCK", FB.ClockWeek) : new ElementClock("CLOCK", FB.Clock);
            clock.Initialize();
            var property = (ElementClock.PropertyElementClock)clock.Property;
            // The times typed in the property grid, as its converter hands them to the clock's value; the day is not compared.
            Assert.True(property.TimeOn.SetValue("13.03 8:00:00") && property.TimeOff.SetValue("13.03 17:00:00"));
            property.TimeOn.Mask = property.TimeOff.Mask = ValuePropertyClock.UseMask.hour | ValuePropertyClock.UseMask.minute | ValuePropertyClock.UseMask.second;
            if (clock is ElementClockWeek)
                ((ElementClockWeek.PropertyElementClockWeek)property).Days = new ValuePropertyWeek(ElementClockWeek.Week.Monday | ElementClockWeek.Week.Friday);
            var compiler = new SchemeCompiler(_simulation, _program);
            var scheme = new ProgramItem(_program, new[] { clock }, Guid.NewGuid());
            _dates.ResetTo(new DateTime(2026, 3, 2, 7, 0, 0));
            var shown = new List<string>();
            void Pass()
            {
                compiler.CompilePrograms(scheme, CancellationToken.None);
                shown.Add($"{_dates.GetCurrentDateTime():HH:mm}={BitConverter.ToUInt32(_program.Stack.Pop().Value, 0)}");
            }

            Pass();
            for (var cycle = 0; cycle < 3; cycle++)
            {
                _simulation.AddControlPoint(10 * 3600 * 1000);
                foreach (var interval in _simulation.RunIntermediateStep(10 * 3600 * 1000))
                {
                    _simulation.StepTime(interval);
                    Pass();
                }
            }

            Assert.Equal(passes, string.Join(" ", shown));
        }

        [Fact]
        public void Stop_RebuildDoneAtOnce_LetsTheStopOfTheReplacedCompilerRunBeforeItsProgramIsInstalled()
        {
            // Stop queues the replaced compiler's stop notification on the window's thread (which puts back the empty step)
            // and then rebuilds; a compile that is done at once must still leave the program to be installed after it.
            var window = new WindowQueue();
            SynchronizationContext.SetSynchronizationContext(window);
            try
            {
                var order = new List<string>();
                window.Post(_ => order.Add("stopped"), null);
                new BuildSimulationProgramService(null!, null!)
                    .Build(new System.IO.MemoryStream(), "scheme", new List<Element>(), null, _simulation, new SchemeCompiler(_simulation, _program), CancellationToken.None)
                    .ContinueWith(_ => order.Add("installed"), TaskContinuationOptions.ExecuteSynchronously);
                window.Run();

                Assert.Equal(new[] { "stopped", "installed" }, order);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(null);
            }
        }

        [Fact]
        public void BlocksValueBox_IsHiddenTillItsValueComes_ThenShowsItWhole()
        {
            // A NOT on a new relay 8 scheme, given its value boxes as entering the mode does: the view's bounds service sizes
            // a box to its text, and the block's simulated output posts the value to its box.
            var project = ProjectFactory.Create(ShippedDevices.Load("relay8.tag"), new NoNetworkDevices(), null, null, null, null);
            using var view = new DrawingView(null, null, project, null, null);
            view.ServiceManager.AddService(_simulation);
            view.ServiceManager.AddService(new CalculateShapeBounds(view));
            var not = new ElementLogic("NOT", new NPointF(40, 40), true, 1, 1, 0, FB.FbNot);
            not.Initialize();
            project.ActiveLayer.AddChild(not);
            new AddValueShapesService(view).AddToDocument(project, _simulation);
            var box = not.OutputValueShapes.Single();
            var fill = ((NColorFillStyle)box.Style.FillStyle).Color.ToArgb();
            Assert.DoesNotContain(fill, Painted(view, box, project.PaintContent));

            _program.Stack.PushValue(BitConverter.GetBytes(1));
            not.SimulationOutput(_program, null!, new AtOnce());
            var laidOut = NSizeF.Empty;
            var shown = Painted(view, box, context =>
            {
                project.PaintContent(context);
                laidOut = context.TextRenderer.MeasureText(box.Style.TextStyle, box.Text, new NRectangleF(0, 0, 0, 0));
            });

            Assert.Equal("1", box.Text);
            Assert.Contains(fill, shown);
            // The text, as the scheme's painter lays it out, fits the box sized to it: none of it is cut.
            Assert.True(laidOut.Width <= box.Bounds.Width && laidOut.Height <= box.Bounds.Height, $"{laidOut.Width} x {laidOut.Height} in {box.Bounds}");
        }

        [Fact]
        public void BlocksDroppedFromOneLibraryItem_EachGetTheirOwnValueBoxes_AndShowTheirValues()
        {
            // Two ANDs copied from one library master, as each drop copies it, given their value boxes as entering the mode does.
            var project = ProjectFactory.Create(ShippedDevices.Load("relay8.tag"), new NoNetworkDevices(), null, null, null, null);
            using var view = new DrawingView(null, null, project, null, null);
            view.ServiceManager.AddService(_simulation);
            view.ServiceManager.AddService(new CalculateShapeBounds(view));
            var master = new ElementLogic("AND", new NPointF(0, 0), false, 2, 1, 1, FB.FbAnd);
            master.Initialize();
            var blocks = new[] { master, master }.Select(item => (Element)item.CloneWithNewUniqueId(null)).ToList();
            blocks.ForEach(project.ActiveLayer.AddChild);
            new AddValueShapesService(view).AddToDocument(project, _simulation);

            _program.Stack.PushValue(BitConverter.GetBytes(1));
            blocks[0].SimulationOutput(_program, null!, new AtOnce());

            Assert.True(blocks[0].OutputValueShapes.Single().Visible);
            Assert.False(blocks[1].OutputValueShapes.Single().Visible);
        }

        [Fact]
        public void CountersBoxes_PostedByAPassBeforeTheSimulatorStops_AreShownAfterTheStop()
        {
            // A CT given its value boxes as entering the mode does; a pass posts to its boxes, and the simulator stops (the
            // counter lets go of its count box) before the window's thread runs the pass's batch.
            var project = ProjectFactory.Create(ShippedDevices.Load("relay8.tag"), new NoNetworkDevices(), null, null, null, null);
            using var view = new DrawingView(null, null, project, null, null);
            view.ServiceManager.AddService(_simulation);
            view.ServiceManager.AddService(new CalculateShapeBounds(view));
            var counter = new ElementCounterCT("CT", Factories.FunctionalBlocksDirector.From<ElementCounterCT>());
            counter.Initialize();
            project.ActiveLayer.AddChild(counter);
            new AddValueShapesService(view).AddToDocument(project, _simulation);
            var window = new WindowQueue();
            SynchronizationContext.SetSynchronizationContext(window);
            try
            {
                var state = new SimulateCompilerState(project, Fake.Of<IFormView>());
                state.HandleStartBuilding();
                _program.Stack.PushValue(BitConverter.GetBytes(1));
                counter.SimulationOutput(_program, null!, state);
                state.HandleFinishBuilding();
                counter.DeinitializeIO();
                window.Run();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(null);
            }

            Assert.True(counter.OutputValueShapes.Single().Visible);
        }

        [Fact]
        public void OnlineDebugging_ScrollingOrZoomingTheView_RebuildsTheReadingOfThePinsInIt()
        {
            // While debugging runs, each scroll or zoom asks the service to rebuild, after the view's delay, which pins it reads.
            var project = ProjectFactory.Create(ShippedDevices.Load("relay12.tag"), new NoNetworkDevices(), null, null, null, null);
            using var view = new DrawingView(null, null, project, null, null);
            var delays = new Delays();
            var debugging = new DrawingOnlineDebuggingService(null!, delays, null!, null!, null!, null!, Fake.Of<IDomainEventHandler<StFunctionBuildingStartedEvent>>());
            view.ServiceManager.AddService(debugging);
            debugging.Start();

            view.ScrollTo(new NPointF(0, 100));
            view.Zoom(1.4f);

            Assert.Equal(new[] { DrawingView.DebugWindowTimeout, DrawingView.DebugWindowTimeout }, delays.Asked);
        }

        /// <summary>The pixels inside a value box of the view's painting.</summary>
        private static int[] Painted(NDrawingView view, ShapeValue box, Action<NPaintContext> paint)
        {
            var inside = Rectangle.Round(view.SceneToDevice.TransformBounds(box.Bounds).ToRectangleF());
            using var bitmap = new Bitmap(inside.Right, inside.Bottom);
            using (var graphics = Graphics.FromImage(bitmap))
            using (var matrix = view.SceneToDevice.ToMatrix())
            {
                graphics.MultiplyTransform(matrix);
                paint(new NPaintContext(graphics, view.SceneToDevice));
            }
            return Enumerable.Range(inside.Top, inside.Height)
                .SelectMany(y => Enumerable.Range(inside.Left, inside.Width).Select(x => bitmap.GetPixel(x, y).ToArgb())).ToArray();
        }

        /// <summary>A task manager that notes each delay asked of it and lets none of them run.</summary>
        private sealed class Delays : ProgramRelayFBD.ApplicationLayer.ITaskManager
        {
            public readonly List<int> Asked = new();

            public Task StartTaskWithDelay(Func<CancellationToken, Task> callback, int timeout, CancellationToken cancellationToken) => throw new NotSupportedException();

            public Task<bool> StartTaskWithDelayAsync(int timeout, CancellationTokenSource cancellationSource)
            {
                Asked.Add(timeout);
                return Task.FromResult(false);
            }
        }

        /// <summary>A compiler state's context that runs what is posted to it at once, as the window's thread runs it after a build.</summary>
        private sealed class AtOnce : ISynchronizationContext
        {
            public void Post(Action action) => action();
        }

        /// <summary>A window's thread: what is posted to it, from any thread, runs in turn when its loop runs.</summary>
        internal sealed class WindowQueue : SynchronizationContext
        {
            private readonly System.Collections.Concurrent.ConcurrentQueue<(SendOrPostCallback Callback, object? State)> _posted = new();

            public override void Post(SendOrPostCallback d, object? state) => _posted.Enqueue((d, state));

            public void Run()
            {
                while (_posted.TryDequeue(out var posted))
                {
                    posted.Callback(posted.State);
                }
            }
        }

        /// <summary>The program's compiler as it runs a step: it builds the elements in the simulated time of its service.</summary>
        private sealed class SchemeCompiler : BaseCompiler
        {
            private readonly ProgramCode _program;

            public SchemeCompiler(DrawingSimulationService simulation, ProgramCode program)
                : base(Services(simulation))
            {
                _program = program;
            }

            private static NServiceManager Services(DrawingSimulationService simulation)
            {
                var services = new NServiceManager();
                services.AddService(simulation);
                return services;
            }

            protected override void ResetListErrorElements() => throw new NotSupportedException();

            /// <summary>A small scheme's compile, done before it is awaited.</summary>
            public override Task<ProgramItem> CompilingAsync(System.IO.Stream stream, bool isWritingProgram, CancellationToken cancellationToken, Action<Element>? getElement) =>
                Task.FromResult(new ProgramItem(_program, new IBuildingElement[0], Guid.NewGuid()));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nevron.Dom;
using Owen.Compiling;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Factories;
using Owen.ProgrammableRelay.Series200;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Helper;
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
            var mask = ValuePropertyClock.UseMask.hour | ValuePropertyClock.UseMask.minute | ValuePropertyClock.UseMask.second;
            property.TimeOn = new ValuePropertyClock(new DateTime(2026, 3, 2, 8, 0, 0), true) { Mask = mask };
            property.TimeOff = new ValuePropertyClock(new DateTime(2026, 3, 2, 17, 0, 0), true) { Mask = mask };
            if (clock is ElementClockWeek)
                ((ElementClockWeek.PropertyElementClockWeek)property).Days = new ValuePropertyWeek(ElementClockWeek.Week.Monday | ElementClockWeek.Week.Friday);
            var compiler = new SchemeCompiler(_simulation);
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

        /// <summary>The program's compiler as it runs a step: it builds the elements in the simulated time of its service.</summary>
        private sealed class SchemeCompiler : BaseCompiler
        {
            public SchemeCompiler(DrawingSimulationService simulation)
                : base(Services(simulation))
            {
            }

            private static NServiceManager Services(DrawingSimulationService simulation)
            {
                var services = new NServiceManager();
                services.AddService(simulation);
                return services;
            }

            protected override void ResetListErrorElements() => throw new NotSupportedException();

            public override Task<ProgramItem> CompilingAsync(System.IO.Stream stream, bool isWritingProgram, CancellationToken cancellationToken, Action<Element>? getElement) =>
                throw new NotSupportedException();
        }
    }
}

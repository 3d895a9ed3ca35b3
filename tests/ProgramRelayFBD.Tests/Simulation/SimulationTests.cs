using System;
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
        [InlineData(false, "01101")]
        [InlineData(true, "01100")]
        public void ClockBlock_IsOnFromItsTimeOnToItsTimeOff_InTheSimulatedDate(bool weekClock, string outputs)
        {
            // From 8:00 to 17:00, the week clock on Mondays and Fridays: Monday 2 March 2026 at 7:59:59, 8:00:00, 16:59:59 and
            // 17:00:00, then Tuesday at 8:00:00.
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
            _dates.ResetTo(new DateTime(2026, 3, 2, 7, 59, 59));

            var shown = "";
            foreach (var step in new[] { 0u, 1000u, 9 * 3600 * 1000u - 1000, 1000u, 15 * 3600 * 1000u })
            {
                _simulation.StepTime(step);
                compiler.CompilePrograms(scheme, CancellationToken.None);
                shown += BitConverter.ToUInt32(_program.Stack.Pop().Value, 0);
            }

            Assert.Equal(outputs, shown);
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

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Owen.Compiling;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Factories;
using Owen.ProgrammableRelay.Series200;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Strategies;
using Simulator;
using Xunit;

namespace ProgramRelayFBD.Tests.Simulation
{
    /// <summary>
    /// The simulation builds the program again at each point of simulated time, and each block with state keeps its
    /// instance, its presets and its state from pass to pass. The passes run as BaseCompiler runs them: the compiler state
    /// builds the scheme's blocks (the program's own element classes, with their properties set as the property grid sets
    /// them), and the intermediate simulator tool gives the points of a cycle, among them those that timers ask for. The
    /// values on a block's inputs are pushed before it, as the wired inputs of the scheme push theirs.
    /// </summary>
    public class SimulatedBlockTests
    {
        private static T Block<T>(string title) where T : ElementBlock
        {
            var block = (T)Activator.CreateInstance(typeof(T), title, FunctionalBlocksDirector.From<T>());
            block.Initialize();
            return block;
        }

        private static Wired Timer<T>(string seconds) where T : ElementBlock
        {
            var timer = Block<T>(typeof(T).Name);
            var property = timer.Property;
            ((ValuePropertyScale)property.GetType().GetProperty("TimeImpulse")!.GetValue(property)).SetValue(seconds);
            return new Wired(timer);
        }

        [Fact]
        public void OnDelayTimer_SwitchesOnWhenItsPresetHasPassed_InTheMiddleOfACycle()
        {
            var timer = Timer<ElementTimerTON>("1.5");
            timer.Inputs = new[] { true };
            var simulation = new Simulation(timer);

            simulation.Step(1000);
            simulation.Step(1000);

            Assert.Equal(new uint[] { 0, 1000, 1500, 2000 }, simulation.Times);
            Assert.Equal("0011", timer.Shown);
        }

        [Fact]
        public void OffDelayAndPulseTimers_HoldTheirOutputForTheirPreset()
        {
            var off = Timer<ElementTimerTOF>("1");
            var pulse = Timer<ElementTimerTP>("1");
            off.Inputs = pulse.Inputs = new[] { true };
            var simulation = new Simulation(off, pulse);
            foreach (var (offInput, pulseInput) in "0000".Zip("0111", (a, b) => (a, b)))
            {
                off.Inputs = new[] { offInput == '1' };
                pulse.Inputs = new[] { pulseInput == '1' };
                simulation.Step(500);
            }

            Assert.Equal("11100", off.Shown);
            Assert.Equal("11000", pulse.Shown);
        }

        [Fact]
        public void Blink_IsOnForItsFirstPresetAndOffForItsSecond()
        {
            var element = Block<ElementBLINK>("BLINK");
            var property = (ElementBLINK.PropertyElementBLINK)element.Property;
            property.TimeOn.SetValue("1");
            property.TimeOff.SetValue("0.5");
            var blink = new Wired(element) { Inputs = new[] { true } };
            var simulation = new Simulation(blink);
            for (var cycle = 0; cycle < 6; cycle++)
                simulation.Step(250);

            Assert.Equal("1111001", blink.Shown);
        }

        [Fact]
        public void Counter_CountsRisingEdgesUpToItsPreset_InRetainedMemoryWhenAsked()
        {
            var element = Block<ElementCounterCT>("CT");
            var property = (ElementCounterCT.PropertyElementCT)element.Property;
            property.Count.SetValue("2");
            property.IsUseRetain = true;
            var counter = new Wired(element) { Inputs = new[] { true } };
            var simulation = new Simulation(counter);
            foreach (var input in "101010")
            {
                counter.Inputs = new[] { input == '1' };
                simulation.Step(100);
            }

            Assert.Equal("0001111", counter.Shown);
            // Its memory and three fields of four bytes, placed once in retained memory.
            Assert.Equal(16, simulation.Program.Generator.ReservedRetain);
        }

        [Fact]
        public void Triggers_KeepTheirOutput_ResetWinningInRsAndSetInSr()
        {
            // RS takes R then S, SR takes S then R; both see: set, nothing, both, nothing, the first pin alone.
            var rs = new Wired(Block<ElementTriggerRS>("RS"));
            var sr = new Wired(Block<ElementTriggerSR>("SR"));
            var passes = new[] { "01", "00", "11", "00", "10" };
            rs.Inputs = passes[0].Select(pin => pin == '1').ToArray();
            sr.Inputs = passes[0].Reverse().Select(pin => pin == '1').ToArray();
            var simulation = new Simulation(rs, sr);
            foreach (var pins in passes.Skip(1))
            {
                rs.Inputs = pins.Select(pin => pin == '1').ToArray();
                sr.Inputs = pins.Reverse().Select(pin => pin == '1').ToArray();
                simulation.Step(100);
            }

            Assert.Equal("11000", rs.Shown);
            Assert.Equal("11110", sr.Shown);
        }

        /// <summary>
        /// The simulation as BaseCompiler runs it: the first pass at time 0 as the first of a run, then at each cycle a pass at
        /// every point the intermediate simulator tool gives, up to the cycle's end.
        /// </summary>
        private sealed class Simulation : ICompiler, ITimeSource
        {
            private readonly IntermediateSimulatorTool _points;
            private readonly ProgramLinker _linker;
            private readonly IBuildingElement[] _elements;
            private uint _time;

            public Simulation(params IBuildingElement[] elements)
            {
                var generator = new GeneratorDefault(new DefaultGeneratorParametersFactory(new DeviceDescription()), null,
                    new DetermineVariableStorageByReferences(), false);
                Program = generator.CreateProgram();
                _points = new IntermediateSimulatorTool(this);
                _linker = new ProgramLinker(this, new DefaultCompilerState());
                _elements = elements;
                Methods.SetFirstRun(true);
                Pass();
                Methods.SetFirstRun(false);
            }

            public ProgramCode Program { get; }

            /// <summary>The simulated times of the passes.</summary>
            public List<uint> Times { get; } = new();

            public void Step(uint cycle)
            {
                _points.AddResult(cycle, true);
                foreach (var interval in _points.Step(cycle))
                {
                    _time += interval;
                    Pass();
                }
            }

            private void Pass()
            {
                _linker.CompilingElements(Program, _elements, CancellationToken.None);
                Times.Add(_time);
            }

            public uint GetTime() => _time;

            public DateTime GetDate() => new DateTime(2020, 1, 1).AddMilliseconds(_time);

            public uint GetSimulatorTime() => _time;

            public bool GetSimulatorModeEnabled() => true;

            public DateTime GetSimulatorCurrentDateTime() => GetDate();

            public void AddIntermediateSimulatorPoint(DateTime dateTime) => _points.AddResult(dateTime);

            public void AddIntermediateSimulatorPoint(uint timeInterval, uint currentTime) => _points.AddResult(timeInterval, currentTime);

            public void AddElementWithError(IBuildingElement el, ClassError category) => throw new NotSupportedException();

            public void AddInputValuePullingCode(BaseVariable variable, GlobalVariableIndex address, ProgramCode programCode, ISynchronizationContext context) =>
                throw new NotSupportedException();

            public void GenerateDemultiplexerCode(int variableId, GlobalVariableIndex inputVariableIndex, ProgramCode program, ISynchronizationContext synchronization) =>
                throw new NotSupportedException();

            public void CompilePrograms(ProgramItem programItem, CancellationToken cancellationToken) => throw new NotSupportedException();

            public Task StepRunning(ProgramItem programItem, CancellationToken cancellationToken) => throw new NotSupportedException();
        }

        /// <summary>A block of the scheme with values on its inputs: they are pushed before it is built, its output is taken after.</summary>
        private sealed class Wired : IBuildingElement
        {
            private readonly Element _block;

            public Wired(Element block)
            {
                _block = block;
            }

            public bool[] Inputs { get; set; } = Array.Empty<bool>();

            public List<uint> Outputs { get; } = new();

            /// <summary>The output of each pass, as 0 and 1.</summary>
            public string Shown => string.Concat(Outputs);

            public void Build(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
            {
                foreach (var input in Inputs)
                    program.Stack.PushValue(BitConverter.GetBytes(input ? 1 : 0));
                _block.Build(program, compiler, context);
                Outputs.Add(BitConverter.ToUInt32(program.Stack.Pop().Value, 0));
            }

            public void SimulationInput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
            {
            }

            public void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
            {
            }
        }
    }
}

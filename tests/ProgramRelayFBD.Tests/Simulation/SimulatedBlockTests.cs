using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Owen.Compiling;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Factories;
using Owen.ProgrammableRelay.Series200;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Strategies;
using Simulator;
using Xunit;

namespace ProgramRelayFBD.Tests.Simulation
{
    /// <summary>
    /// The simulation builds the program again at each point of simulated time, and each block with state keeps its
    /// instance, its presets and its state from pass to pass. The passes run as BaseCompiler runs them: the compiler state
    /// builds every element, and the intermediate simulator tool gives the points of a cycle, among them those that timers
    /// ask for. The element classes do not build yet, so each test element makes the calls its element's BuildToProgram makes.
    /// </summary>
    public class SimulatedBlockTests
    {
        [Fact]
        public void OnDelayTimer_SwitchesOnWhenItsPresetHasPassed_InTheMiddleOfACycle()
        {
            var timer = new TimerElement(FB.TimerOn, seconds: 1.5f) { Input = true };
            var simulation = new Simulation(timer);

            simulation.Step(1000);
            simulation.Step(1000);

            Assert.Equal(new uint[] { 0, 1000, 1500, 2000 }, simulation.Times);
            Assert.Equal(new uint[] { 0, 0, 1, 1 }, timer.Outputs);
            Assert.Equal(new uint[] { 0, 1000, 1500, 1500 }, timer.Counted);
        }

        [Theory]
        [InlineData(FB.TimerOn, "11110", "00110")]
        [InlineData(FB.TOF, "10000", "11100")]
        [InlineData(FB.TimerPuls, "10111", "11000")]
        public void Timers_HoldTheirOutputForTheirPreset(FB block, string inputs, string outputs)
        {
            var timer = new TimerElement(block, seconds: 1f) { Input = inputs[0] == '1' };
            var simulation = new Simulation(timer);
            foreach (var input in inputs.Skip(1))
            {
                timer.Input = input == '1';
                simulation.Step(500);
            }

            Assert.Equal(outputs, string.Concat(timer.Outputs));
        }

        [Fact]
        public void ReadingAndWritingABlock_ReachItsPreset_OnceTheBlockIsBuiltBeforeThem()
        {
            var timer = new TimerElement(FB.TimerOn, seconds: 10f) { Input = true };
            var read = new BlockFieldElement(FB.Загрузить, timer, index: 0);
            var write = new BlockFieldElement(FB.Сохранить, timer, index: 0) { Value = 500 };

            Assert.Throws<InvalidOperationException>(() => new Simulation(write, timer));

            var simulation = new Simulation(timer, read, write);
            simulation.Step(500);

            Assert.Equal(new uint[] { 10000, 500 }, read.Outputs);
            Assert.Equal(new uint[] { 0, 1 }, timer.Outputs);
        }

        [Fact]
        public void Blink_IsOnForItsFirstPresetAndOffForItsSecond_CountingEachPhaseWhereTheElementReadsIt()
        {
            var blink = new BlinkElement(timeOn: 1f, timeOff: 0.5f);
            var simulation = new Simulation(blink);
            for (var cycle = 0; cycle < 6; cycle++)
                simulation.Step(250);

            Assert.Equal("1111001", string.Concat(blink.Outputs));
            Assert.Equal((High: 750u, Low: 0u), blink.Counted[3]);
            Assert.Equal((High: 0u, Low: 250u), blink.Counted[5]);
        }

        [Fact]
        public void Counter_CountsRisingEdgesUpToItsPreset_KeepingTheCountTheElementShows()
        {
            var counter = new CounterElement(count: 2, isUseRetain: true) { Input = true };
            var simulation = new Simulation(counter);
            foreach (var input in "101010")
            {
                counter.Input = input == '1';
                simulation.Step(100);
            }

            Assert.Equal("0001111", string.Concat(counter.Outputs));
            Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 2 }, counter.Shown);
            // Its memory and three fields of four bytes, placed once in retained memory.
            Assert.Equal(16, simulation.Program.Generator.ReservedRetain);
        }

        [Theory]
        [InlineData(FB.TriggerRs, "01 00 11 00 10", "11000")]
        [InlineData(FB.TriggerSr, "10 00 11 01 00", "11100")]
        public void Triggers_KeepTheirOutput_ResetWinningInRsAndSetInSr(FB block, string inputs, string outputs)
        {
            var pinsOfPasses = inputs.Split(' ').Select(pins => pins.Select(pin => pin == '1').ToArray()).ToList();
            var trigger = new TriggerElement(block) { Inputs = pinsOfPasses[0] };
            var simulation = new Simulation(trigger);
            foreach (var pins in pinsOfPasses.Skip(1))
            {
                trigger.Inputs = pins;
                simulation.Step(100);
            }

            Assert.Equal(outputs, string.Concat(trigger.Outputs));
        }

        [Fact]
        public void BitConstant_PushesItsValue()
        {
            var program = new Simulation().Program;

            var value = BuilderFactory.Builders[FB.RS](program, new Constant(true));
            Methods.Blocks[FB.RS](program, value);

            Assert.Equal(1u, BitConverter.ToUInt32(program.Stack.Pop().Value, 0));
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

        /// <summary>An element whose wired inputs are pushed before it is built and whose output is taken after it.</summary>
        private abstract class Block : IBuildingElement, IBuilderContract
        {
            public List<uint> Outputs { get; } = new();

            public int IdFB => 0;

            public void Build(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
            {
                foreach (var input in GetInputs())
                    program.Stack.PushValue(BitConverter.GetBytes(input ? 1 : 0));
                BuildToProgram(program, compiler);
                if (HasOutput)
                    Outputs.Add(BitConverter.ToUInt32(program.Stack.Pop().Value, 0));
            }

            protected virtual bool HasOutput => true;

            public void SimulationInput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
            {
            }

            public void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
            {
            }

            public virtual object GetValueToBuilder(string nameProperty, IProgram program) => throw new NotSupportedException(nameProperty);

            protected abstract IEnumerable<bool> GetInputs();

            protected abstract void BuildToProgram(ProgramCode program, ICompiler compiler);
        }

        /// <summary>ElementTimerTON, ElementTimerTOF and ElementTimerTP: input I, the time in seconds.</summary>
        private sealed class TimerElement : Block
        {
            private readonly FB _block;
            private readonly float _seconds;

            public TimerElement(FB block, float seconds)
            {
                _block = block;
                _seconds = seconds;
            }

            public bool Input { get; set; }

            public List<uint> Counted { get; } = new();

            public override object GetValueToBuilder(string nameProperty, IProgram program) =>
                nameProperty == nameof(Owen.General.Aliases.PropertyNames.Time) ? _seconds : base.GetValueToBuilder(nameProperty, program);

            protected override IEnumerable<bool> GetInputs() => new[] { Input };

            protected override void BuildToProgram(ProgramCode program, ICompiler compiler)
            {
                var offset = (int)BuilderFactory.Builders[_block](program, this);
                var cycleTime = compiler.GetSimulatorTime();
                Action<uint> fill = interval => compiler.AddIntermediateSimulatorPoint(interval, cycleTime);
                var value = new CallbackValue<uint>();
                Methods.Blocks[_block](program, offset, cycleTime, value, fill);
                Counted.Add(value.Argument);
            }
        }

        /// <summary>
        /// ElementLoadFB (FB.Загрузить), which reads a field of the block it is linked to, and ElementStoreFB (FB.Сохранить),
        /// which writes the value on its input there.
        /// </summary>
        private sealed class BlockFieldElement : Block
        {
            private readonly FB _block;
            private readonly IBuilderContract _linked;
            private readonly int _index;

            public BlockFieldElement(FB block, IBuilderContract linked, int index)
            {
                _block = block;
                _linked = linked;
                _index = index;
            }

            public uint Value { get; set; }

            protected override bool HasOutput => _block == FB.Загрузить;

            public override object GetValueToBuilder(string nameProperty, IProgram program) => nameProperty switch
            {
                "ValueType" => _linked,
                "Value" => _index,
                _ => base.GetValueToBuilder(nameProperty, program),
            };

            protected override IEnumerable<bool> GetInputs() => Enumerable.Empty<bool>();

            protected override void BuildToProgram(ProgramCode program, ICompiler compiler)
            {
                if (_block == FB.Сохранить)
                    program.Stack.PushValue(BitConverter.GetBytes(Value));
                var instanceBlock = (FunctionalBlockInstance)BuilderFactory.Builders[_block](program, this);
                Methods.Blocks[_block](program, new object[] { instanceBlock, _index });
            }
        }

        /// <summary>ElementBLINK: input I held at 1, the on and off times in seconds.</summary>
        private sealed class BlinkElement : Block
        {
            private readonly float _timeOn;
            private readonly float _timeOff;

            public BlinkElement(float timeOn, float timeOff)
            {
                _timeOn = timeOn;
                _timeOff = timeOff;
            }

            public List<(uint High, uint Low)> Counted { get; } = new();

            public override object GetValueToBuilder(string nameProperty, IProgram program) => nameProperty switch
            {
                "TimeOn" => _timeOn,
                "TimeOff" => _timeOff,
                _ => base.GetValueToBuilder(nameProperty, program),
            };

            protected override IEnumerable<bool> GetInputs() => new[] { true };

            protected override void BuildToProgram(ProgramCode program, ICompiler compiler)
            {
                var idFB = (int)BuilderFactory.Builders[FB.BLINK].Invoke(program, this);
                var time = compiler.GetSimulatorTime();
                Action<uint> actionToPost = interval => compiler.AddIntermediateSimulatorPoint(interval, time);
                var argLo = new CallbackValue<uint>();
                var argHi = new CallbackValue<uint>();
                Methods.Blocks[FB.BLINK].Invoke(program, idFB, time, argLo, argHi, actionToPost);
                Counted.Add((argHi.Argument, argLo.Argument));
            }
        }

        /// <summary>ElementCounterCT: input C, the count to reach and whether it is kept over a power cut; it shows the count its instance keeps.</summary>
        private sealed class CounterElement : Block
        {
            private readonly int _count;
            private readonly bool _isUseRetain;

            public CounterElement(int count, bool isUseRetain)
            {
                _count = count;
                _isUseRetain = isUseRetain;
            }

            public bool Input { get; set; }

            public List<int> Shown { get; } = new();

            public override object GetValueToBuilder(string nameProperty, IProgram program) => nameProperty switch
            {
                "Value" => _count,
                "IsUseRetain" => _isUseRetain,
                _ => base.GetValueToBuilder(nameProperty, program),
            };

            protected override IEnumerable<bool> GetInputs() => new[] { Input };

            protected override void BuildToProgram(ProgramCode program, ICompiler compiler)
            {
                var programInstance = (FunctionalBlockInstance)BuilderFactory.Builders[FB.CTC](program, this);
                Methods.Blocks[FB.CTC](program, programInstance.Instance);
                Shown.Add((int)programInstance.GetVariables()[2].ValueSimulator);
            }
        }

        /// <summary>ElementTriggerRS (inputs R, S) and ElementTriggerSR (inputs S, R).</summary>
        private sealed class TriggerElement : Block
        {
            private readonly FB _block;

            public TriggerElement(FB block)
            {
                _block = block;
            }

            public bool[] Inputs { get; set; } = Array.Empty<bool>();

            protected override IEnumerable<bool> GetInputs() => Inputs;

            protected override void BuildToProgram(ProgramCode program, ICompiler compiler)
            {
                var newInstance = program.CreateBlockInstance(this, _block);
                Methods.Blocks[_block](program, newInstance.Instance);
                program.AddFunctionalBlockToCode(newInstance);
            }
        }

        /// <summary>ElementConstant of the bit type, which builds as FB.RS.</summary>
        private sealed class Constant : IBuilderContract
        {
            private readonly bool _value;

            public Constant(bool value)
            {
                _value = value;
            }

            public int IdFB => (int)FB.RS;

            public object GetValueToBuilder(string nameProperty, IProgram program) => _value;
        }
    }
}

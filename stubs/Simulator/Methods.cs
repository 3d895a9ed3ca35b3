// Stand-in for the relay simulator (Simulator): what each operation code that an element emits does to the program's stack and variables.
using Owen.ProgrammableRelay;

namespace Simulator
{
    /// <summary>
    /// Runs one operation code on the program being simulated. <paramref name="args"/> are the operands the element passes:
    /// a variable, a constant's bytes, a block instance, or a timer's memory offset, time and callbacks.
    /// </summary>
    public delegate void Block(ProgramCode program, params object[] args);

    /// <summary>
    /// The simulator's operations. A block's inputs are on the stack in the order of its pins, the last one on top; it takes
    /// them off and pushes its output. Cells hold 32-bit values: a bit as 0 or 1, an integer unsigned, a real as a float.
    /// Blocks with state (triggers, counters, timers, PID) keep it from one simulated cycle to the next: counters in the fields
    /// of their instance, the others keyed by their instance until <see cref="SetFirstRun"/> starts a new run. Presets are read
    /// from the instance's fields, where the block's builder put them.
    /// </summary>
    public static class Methods
    {
        private static readonly Dictionary<(FB, int), uint[]> States = new Dictionary<(FB, int), uint[]>();
        private static bool _firstRun;

        /// <summary>
        /// An empty stack cell.
        /// </summary>
        public static readonly byte[] NullBytes = new byte[4];

        public static readonly IReadOnlyDictionary<FB, Block> Blocks = CreateBlocks();

        /// <summary>
        /// Marks the cycles built while it is set as the first of a run: the blocks' kept state is dropped and edges are not
        /// detected against values from an earlier run.
        /// </summary>
        public static void SetFirstRun(bool firstRun)
        {
            _firstRun = firstRun;
            if (firstRun)
                lock (States)
                    States.Clear();
        }

        private static Dictionary<FB, Block> CreateBlocks()
        {
            var blocks = new Dictionary<FB, Block>();
            void Add(Block block, params FB[] codes)
            {
                foreach (var code in codes)
                    blocks[code] = block;
            }

            // Logic, bitwise on the 32-bit cells; XNOR is built as the XOR block followed by NOT for bits.
            Add(Binary((a, b) => a & b), FB.AND, FB.FbAnd);
            Add(Binary((a, b) => a | b), FB.OR, FB.FbOr);
            Add(Binary((a, b) => a ^ b), FB.XOR, FB.FbXor, FB.Xnor);
            Add(Unary(a => a == 0 ? 1u : 0u), FB.Not, FB.FbNot);

            // Arithmetic on unsigned integers; MulL checks for overflow, division by zero gives 0.
            Add(Binary((a, b) => unchecked(a + b)), FB.Add, FB.FbAdd);
            Add(Binary((a, b) => unchecked(a - b)), FB.FbSub);
            Add(Binary((a, b) => unchecked(a * b)), FB.Mul, FB.FbMul);
            Add(Binary((a, b) => checked(a * b)), FB.MulL);
            Add(Binary((a, b) => b == 0 ? 0 : a / b), FB.FbDiv);
            Add(Binary((a, b) => b == 0 ? 0 : a % b), FB.FbMod);
            Add(Binary(Math.Min), FB.Min);
            Add(Binary(Math.Max), FB.ChMax);

            // Range checks: the value passes when it fits the type, else OverflowException.
            Add(RangeCheck(int.MinValue, int.MaxValue, 2), FB.RANGE_I32);
            Add(RangeCheck(long.MinValue, long.MaxValue, 2), FB.RANGE_I64);
            Add(RangeCheck(uint.MinValue, uint.MaxValue, 2), FB.RANGE_U32);
            Add(RangeCheck(ulong.MinValue, ulong.MaxValue, 2), FB.RANGE_U64);
            Add(RangeCheck(float.MinValue, float.MaxValue, 2), FB.RANGE_FLT);
            Add(RangeCheck(double.MinValue, double.MaxValue, 1), FB.RANGE_DBL);

            // Comparison: 1 when it holds.
            Add(Binary((a, b) => a > b ? 1u : 0u), FB.UGT, FB.FbCmpGrt);
            Add(Binary((a, b) => a < b ? 1u : 0u), FB.ULT);
            Add(Binary((a, b) => a >= b ? 1u : 0u), FB.GE);
            Add(Binary((a, b) => a == b ? 1u : 0u), FB.FbCmpEqu, FB.CHK_INT32);

            // Bits: shifts, one bit read or written, 32 bits decoded from a number or encoded into one.
            Add(Binary((x, n) => n >= 32 ? 0 : x << (int)n), FB.Shl, FB.FbSHL);
            Add(Binary((x, n) => n >= 32 ? 0 : x >> (int)n), FB.Shr, FB.FbSHR);
            Add(Binary((x, n) => n >= 32 ? 0 : (x >> (int)n) & 1), FB.EXTRACT_NBIT, FB.EXTRACT_B);
            Add(Ternary((x, n, b) => n >= 32 ? x : b != 0 ? x | 1u << (int)n : x & ~(1u << (int)n)), FB.INSERT_NBIT, FB.PUTBIT_B);
            Add(Unary(n => n >= 32 ? 0 : 1u << (int)n), FB.DECODE32, FB.FbDC32);
            Add(Unary(n => n >= 16 ? 0 : 1u << (int)n), FB.DECODE16);
            Add(Unary(x => x == 0 ? 0 : (uint)Math.Floor(Math.Log(x, 2))), FB.ENCODE32, FB.FbCD32);

            // Selection: G ? IN0 : IN1.
            Add(Ternary((g, in0, in1) => g != 0 ? in0 : in1), FB.SEL);

            // Conversions; a value to a bit: 1 unless it is 0.
            Add(Unary(a => a != 0 ? 1u : 0u), FB.TO_BIT);
            Add(Unary(a => a & 0xFF), FB.ToInt);
            Add(Unary(a => (uint)(int)ToReal(a)), FB.RealToInt, FB.FLT_TO_I32);
            Add(Unary(a => FromReal(a)), FB.ToFloat);
            Add(Binary((value, mask) => value != 0 ? mask : 0), FB.BTOI);

            // Stack and variables; a load or a store (LD, ST) given a block instance reads or writes that block's field.
            Add(Duplicate, FB.Pop, FB.DD);
            Add((program, args) => (Arg(args, 0) is FunctionalBlockInstance ? LoadFromBlock : (Block)Load)(program, args), FB.LD);
            Add(Load, FB.GetVariable, FB.Maximum, FB.FBInput, FB.None, FB.LOAD_K_INT);
            Add(Store, FB.StoreVariable, FB.SetVariable, FB.Multiply, FB.Store, FB.INS5, FB.INS10);
            Add((program, args) =>
            {
                if (Arg(args, 0) is FunctionalBlockInstance)
                    StoreToBlock(program, args);
                else
                    Variable(program, args).SetSimulationValue(Peek(program).Value);
            }, FB.ST);
            Add((program, args) => { }, FB.STN, FB.CTU, FB.STOP);
            Add((program, args) => program.Stack.PushValue(Constant(args)), FB.ConstantBlock, FB.Constant, FB.RS, FB.BCON,
                FB.LOAD_K_TARGET_TOLERANCE);
            Add(Swap, FB.F2);
            Add(Binary((count, reached) => count != 0 && reached == 0 ? 1u : 0u), FB.RC);
            Add(SetStorageContainerValue, FB.SET_SC_IN_VALUE);

            // Blocks with state.
            Add(Trigger((i, state) => i && !state.Previous), FB.RTrigger);
            Add(Trigger((i, state) => !i && state.Previous), FB.FTrigger);
            Add(TriggerRs, FB.TriggerRs);
            Add(TriggerSr, FB.TriggerSr);
            Add(TriggerD, FB.DTRIG);
            Add(UpDownCounter, FB.CTCFB);
            Add(Counter, FB.CTC);
            Add(Timer(TimerOn), FB.TimerOn);
            Add(Timer(TimerOff), FB.TOF);
            Add(Timer(TimerPulse), FB.TimerPuls);
            Add(Blink, FB.BLINK);
            Add(Pid, FB.PID);

            // Real-time clocks, in the simulated date and time.
            Add(Clock, FB.Clock);
            Add(ClockWeek, FB.ClockWeek);
            return blocks;
        }

        #region Cells

        private static uint ToUInt(StackCell cell)
        {
            var bytes = new byte[4];
            Array.Copy(cell.Value, bytes, Math.Min(cell.Value.Length, 4));
            return BitConverter.ToUInt32(bytes, 0);
        }

        private static float ToReal(uint value) => BitConverter.ToSingle(BitConverter.GetBytes(value), 0);

        private static uint FromReal(float value) => BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);

        private static uint PopUInt(ProgramCode program) => ToUInt(program.Stack.Pop());

        private static void Push(ProgramCode program, uint value) => program.Stack.PushValue(BitConverter.GetBytes(value));

        private static StackCell Peek(ProgramCode program) => (StackCell)program.Stack.Peek();

        private static object Arg(object[] args, int index) => args != null && args.Length > index ? args[index] : null;

        private static Block Unary(Func<uint, uint> operation) =>
            (program, args) => Push(program, operation(PopUInt(program)));

        private static Block Binary(Func<uint, uint, uint> operation) =>
            (program, args) =>
            {
                var b = PopUInt(program);
                var a = PopUInt(program);
                Push(program, operation(a, b));
            };

        private static Block Ternary(Func<uint, uint, uint, uint> operation) =>
            (program, args) =>
            {
                var c = PopUInt(program);
                var b = PopUInt(program);
                var a = PopUInt(program);
                Push(program, operation(a, b, c));
            };

        /// <summary>
        /// Takes <paramref name="inputs"/> reals off the stack and pushes the first back; a value outside [min, max] throws.
        /// </summary>
        private static Block RangeCheck(double min, double max, int inputs) =>
            (program, args) =>
            {
                var values = Enumerable.Range(0, inputs).Select(_ => PopUInt(program)).Reverse().ToList();
                foreach (var value in values.Select(ToReal))
                {
                    if (float.IsNaN(value) || value < min || value > max)
                        throw new OverflowException($"{value} is out of the range {min}..{max}.");
                }
                Push(program, values[0]);
            };

        private static void Swap(ProgramCode program, object[] args)
        {
            var top = program.Stack.Pop();
            var below = program.Stack.Pop();
            program.Stack.PushCell(top);
            program.Stack.PushCell(below);
        }

        private static byte[] Constant(object[] args)
        {
            return Arg(args, 0) switch
            {
                byte[] bytes => bytes,
                BaseVariable variable => variable.Value,
                null => NullBytes,
                IConvertible value => BitConverter.GetBytes(value.ToInt32(null)),
                var other => throw new ArgumentException($"{other} is not a constant.")
            };
        }

        #endregion

        #region Variables

        private static BaseVariable Variable(ProgramCode program, object[] args)
        {
            return Arg(args, 0) switch
            {
                BaseVariable variable => variable,
                IRealVariable real => program.Generator.GetVariable(real.Id),
                var other => throw new ArgumentException($"{other} is not a variable.")
            } ?? throw new ArgumentException("The variable is not in the program.");
        }

        /// <summary>
        /// Pushes the variable given; without one, a copy of the top cell (the copy that the code's dup leaves for the store
        /// that follows).
        /// </summary>
        private static void Duplicate(ProgramCode program, object[] args)
        {
            if (Arg(args, 0) is IRealVariable)
            {
                Load(program, args);
                return;
            }
            var top = Peek(program);
            program.Stack.PushCell(new StackCell((byte[])top.Value.Clone(), top.Description));
        }

        private static void Load(ProgramCode program, object[] args)
        {
            var variable = Variable(program, args);
            program.Stack.PushVariable(variable, variable.ToString);
        }

        private static void Store(ProgramCode program, object[] args)
        {
            Variable(program, args).SetSimulationValue(program.Stack.Pop().Value);
        }

        /// <summary>
        /// Takes the tolerance, the parameter's address and the new value off the stack and writes the value to the parameter
        /// when it differs from the parameter's value by more than the tolerance.
        /// </summary>
        private static void SetStorageContainerValue(ProgramCode program, object[] args)
        {
            var parameter = Variable(program, args);
            var tolerance = PopUInt(program);
            program.Stack.Pop();
            var value = program.Stack.Pop().Value;
            var current = parameter.Value;
            var isReal = current.Length == 4 && parameter.ValueSimulator is float;
            var newValue = ToUInt(new StackCell(value, null));
            var oldValue = ToUInt(new StackCell(current, null));
            var difference = isReal ? Math.Abs(ToReal(newValue) - ToReal(oldValue)) : Math.Abs((double)newValue - oldValue);
            if (difference > (isReal ? ToReal(tolerance) : tolerance))
                parameter.SetSimulationValue(value);
        }

        /// <summary>
        /// Pushes the variable number <c>args[1]</c> of the block instance <c>args[0]</c>.
        /// </summary>
        private static void LoadFromBlock(ProgramCode program, object[] args)
        {
            var instance = (FunctionalBlockInstance)Arg(args, 0);
            var field = instance.GetVariables()[Convert.ToInt32(Arg(args, 1))];
            program.Stack.PushVariable(field, field.ToString);
        }

        /// <summary>
        /// Takes the top value off the stack into the variable number <c>args[1]</c> of the block instance <c>args[0]</c>.
        /// </summary>
        private static void StoreToBlock(ProgramCode program, object[] args)
        {
            var instance = (FunctionalBlockInstance)Arg(args, 0);
            var index = Convert.ToInt32(Arg(args, 1));
            instance.GetVariables()[index].SetSimulationValue(program.Stack.Pop().Value);
        }

        #endregion

        #region Blocks with state

        private static uint[] State(FB block, int id, int size)
        {
            lock (States)
            {
                if (!States.TryGetValue((block, id), out var state))
                    States[(block, id)] = state = new uint[size];
                return state;
            }
        }

        private static int InstanceId(ProgramCode program, object[] args) =>
            Arg(args, 0) switch
            {
                FunctionalBlockInstance instance => instance.Instance.Id,
                IRealVariable variable => variable.Id,
                var other => Convert.ToInt32(other)
            };

        /// <summary>
        /// The block instance that an element names by its memory variable or by the memory offset its builder gave.
        /// </summary>
        private static FunctionalBlockInstance BlockInstance(ProgramCode program, object key) =>
            program.BlockInstances.FirstOrDefault(item => key is BaseVariable variable ? item.Instance == variable : item.Instance.Address == Convert.ToInt32(key))
            ?? throw new ArgumentException($"{key} is not a block instance of the program.");

        /// <summary>
        /// The field number <paramref name="index"/> of a block instance as a 32-bit value, e.g. a preset its builder put there.
        /// </summary>
        private static uint Field(FunctionalBlockInstance instance, int index) => ToUInt(new StackCell(instance.GetVariables()[index].Value, null));

        private static void SetField(FunctionalBlockInstance instance, int index, uint value) =>
            instance.GetVariables()[index].SetSimulationValue(BitConverter.GetBytes(value));

        private sealed class TriggerState
        {
            public bool Previous;
        }

        /// <summary>
        /// An edge detector on one input; the first cycle of a run sees no edge.
        /// </summary>
        private static Block Trigger(Func<bool, TriggerState, bool> output) =>
            (program, args) =>
            {
                var state = State(FB.None, InstanceId(program, args), 1);
                var input = PopUInt(program) != 0;
                var previous = new TriggerState { Previous = _firstRun ? input : state[0] != 0 };
                state[0] = input ? 1u : 0u;
                Push(program, output(input, previous) ? 1u : 0u);
            };

        /// <summary>
        /// Inputs R, S; reset wins.
        /// </summary>
        private static void TriggerRs(ProgramCode program, object[] args)
        {
            var state = State(FB.TriggerRs, InstanceId(program, args), 1);
            var s = PopUInt(program) != 0;
            var r = PopUInt(program) != 0;
            state[0] = !r && (s || state[0] != 0) ? 1u : 0u;
            Push(program, state[0]);
        }

        /// <summary>
        /// Inputs S, R; set wins.
        /// </summary>
        private static void TriggerSr(ProgramCode program, object[] args)
        {
            var state = State(FB.TriggerSr, InstanceId(program, args), 1);
            var r = PopUInt(program) != 0;
            var s = PopUInt(program) != 0;
            state[0] = s || (!r && state[0] != 0) ? 1u : 0u;
            Push(program, state[0]);
        }

        /// <summary>
        /// Inputs S, D, C, R: on a rising edge of C the output takes D; S sets and R resets it, R first.
        /// </summary>
        private static void TriggerD(ProgramCode program, object[] args)
        {
            var state = State(FB.DTRIG, InstanceId(program, args), 2);
            var r = PopUInt(program) != 0;
            var c = PopUInt(program) != 0;
            var d = PopUInt(program) != 0;
            var s = PopUInt(program) != 0;
            var edge = c && state[1] == 0 && !_firstRun;
            state[1] = c ? 1u : 0u;
            if (r)
                state[0] = 0;
            else if (s)
                state[0] = 1;
            else if (edge)
                state[0] = d ? 1u : 0u;
            Push(program, state[0]);
        }

        /// <summary>
        /// Inputs up, down, reset: counts the rising edges of up and down, up to the preset count (field 3) where one is given
        /// and down to 0; reset to the reset value (field 0) wins. The inputs of the last cycle are field 1, the count field 2;
        /// the count is pushed.
        /// </summary>
        private static void UpDownCounter(ProgramCode program, object[] args)
        {
            var instance = BlockInstance(program, Arg(args, 0));
            var previous = Field(instance, 1);
            var count = Field(instance, 2);
            var preset = Field(instance, 3);
            var reset = PopUInt(program) != 0;
            var down = PopUInt(program) != 0;
            var up = PopUInt(program) != 0;
            if (reset)
                count = Field(instance, 0);
            else
            {
                if (up && (previous & 1) == 0 && (preset == 0 || count < preset))
                    count++;
                if (down && (previous & 2) == 0 && count > 0)
                    count--;
            }
            SetField(instance, 1, (up ? 1u : 0u) | (down ? 2u : 0u));
            SetField(instance, 2, count);
            Push(program, count);
        }

        /// <summary>
        /// Input C: counts its rising edges up to the preset count (field 0); C of the last cycle is field 1, the count field 2.
        /// The output is 1 once the preset is reached.
        /// </summary>
        private static void Counter(ProgramCode program, object[] args)
        {
            var instance = BlockInstance(program, Arg(args, 0));
            var count = Field(instance, 2);
            var preset = Field(instance, 0);
            var c = PopUInt(program) != 0;
            if (c && Field(instance, 1) == 0 && count < preset)
                count++;
            SetField(instance, 1, c ? 1u : 0u);
            SetField(instance, 2, count);
            Push(program, count >= preset ? 1u : 0u);
        }

        private delegate bool TimerStep(bool input, uint now, uint preset, uint[] state, out uint counted);

        /// <summary>
        /// A timer: args are its memory offset, the simulated time in ms, the value that gets the counted time and the callback
        /// that asks for a simulated point after the remaining time. The preset (ms) is the first field of its instance.
        /// </summary>
        private static Block Timer(TimerStep step) =>
            (program, args) =>
            {
                var instance = BlockInstance(program, Arg(args, 0));
                var now = Convert.ToUInt32(Arg(args, 1));
                var counted = (CallbackValue<uint>)Arg(args, 2);
                var fill = (Action<uint>)Arg(args, 3);
                var preset = Field(instance, 0);
                // State: running (0/1), start time, output, previous input.
                var state = State(FB.TimerOn, instance.Instance.Id, 4);
                var input = PopUInt(program) != 0;
                var output = step(input, now, preset, state, out var time);
                state[3] = input ? 1u : 0u;
                if (counted != null)
                    counted.Argument = time;
                if (state[0] != 0 && time < preset)
                    fill?.Invoke(preset - time);
                Push(program, output ? 1u : 0u);
            };

        private static bool TimerOn(bool input, uint now, uint preset, uint[] state, out uint counted)
        {
            if (!input)
            {
                state[0] = 0;
                counted = 0;
                return false;
            }
            if (state[0] == 0)
            {
                state[0] = 1;
                state[1] = now;
            }
            counted = Math.Min(now - state[1], preset);
            return counted >= preset;
        }

        private static bool TimerOff(bool input, uint now, uint preset, uint[] state, out uint counted)
        {
            if (input)
            {
                state[0] = 0;
                state[2] = 1;
                counted = 0;
                return true;
            }
            if (state[2] == 0)
            {
                counted = 0;
                return false;
            }
            if (state[0] == 0)
            {
                state[0] = 1;
                state[1] = now;
            }
            counted = Math.Min(now - state[1], preset);
            if (counted < preset)
                return true;
            state[0] = 0;
            state[2] = 0;
            return false;
        }

        private static bool TimerPulse(bool input, uint now, uint preset, uint[] state, out uint counted)
        {
            if (state[0] == 0 && input && state[3] == 0)
            {
                state[0] = 1;
                state[1] = now;
            }
            if (state[0] == 0)
            {
                counted = 0;
                return false;
            }
            counted = Math.Min(now - state[1], preset);
            if (counted < preset)
                return true;
            state[0] = 0;
            return false;
        }

        /// <summary>
        /// Input I: while it is 1 the output is 1 for the first preset (ms) and 0 for the second, over and over. args are the
        /// memory offset, the time, the values that get the counted low and high times and the callback for the next point.
        /// </summary>
        private static void Blink(ProgramCode program, object[] args)
        {
            var instance = BlockInstance(program, Arg(args, 0));
            var now = Convert.ToUInt32(Arg(args, 1));
            var countedLow = (CallbackValue<uint>)Arg(args, 2);
            var countedHigh = (CallbackValue<uint>)Arg(args, 3);
            var fill = (Action<uint>)Arg(args, 4);
            var high = Field(instance, 0);
            var low = Field(instance, 1);
            var state = State(FB.BLINK, instance.Instance.Id, 2);
            var input = PopUInt(program) != 0;
            var output = false;
            if (!input || high + low == 0)
            {
                state[0] = 0;
            }
            else
            {
                if (state[0] == 0)
                {
                    state[0] = 1;
                    state[1] = now;
                }
                var phase = (now - state[1]) % (high + low);
                output = phase < high;
                if (countedHigh != null)
                    countedHigh.Argument = output ? phase : 0;
                if (countedLow != null)
                    countedLow.Argument = output ? 0 : phase - high;
                fill?.Invoke(output ? high - phase : high + low - phase);
            }
            Push(program, output ? 1u : 0u);
        }

        /// <summary>
        /// Inputs E, Pv, Sp (reals): while E is 1 the power is XP·(e + ∫e/TI + TD·de/dt), e = Sp − Pv, limited to
        /// [PMIN, PMAX]; while E is 0 it is POWER_DEF. args are the block instance (whose element gives the settings), whether
        /// the simulator runs, the element's memory for the integral, the last error and time, and the simulated time in ms.
        /// </summary>
        private static void Pid(ProgramCode program, object[] args)
        {
            var instance = (FunctionalBlockInstance)Arg(args, 0);
            var memory = (byte[])Arg(args, 2);
            var now = Convert.ToUInt32(Arg(args, 3));
            var setPoint = ToReal(PopUInt(program));
            var processValue = ToReal(PopUInt(program));
            var enabled = PopUInt(program) != 0;
            float Setting(string name) => Convert.ToSingle(((IBuilderContract)instance.Owner).GetValueToBuilder(name, program));

            float power;
            if (!enabled || memory == null || memory.Length < 12)
            {
                power = Setting("POWER_DEF");
            }
            else
            {
                var error = setPoint - processValue;
                var integral = BitConverter.ToSingle(memory, 0);
                var lastError = BitConverter.ToSingle(memory, 4);
                var lastTime = BitConverter.ToUInt32(memory, 8);
                var seconds = _firstRun || lastTime == 0 || now < lastTime ? 0f : (now - lastTime) / 1000f;
                var ti = Setting("TI");
                integral += ti > 0 ? error * seconds / ti : 0;
                var derivative = seconds > 0 ? (error - lastError) / seconds : 0;
                power = Setting("XP") * (error + integral + Setting("TD") * derivative);
                power = Math.Max(Setting("PMIN"), Math.Min(Setting("PMAX"), power));
                Array.Copy(BitConverter.GetBytes(integral), 0, memory, 0, 4);
                Array.Copy(BitConverter.GetBytes(error), 0, memory, 4, 4);
                Array.Copy(BitConverter.GetBytes(now), 0, memory, 8, 4);
            }
            Push(program, FromReal(power));
        }

        #endregion

        #region Clocks

        /// <summary>
        /// Inputs: the packed times of switching on and off (seconds in bits 0-5, minutes from bit 6, hours from 12, the day
        /// from 17, the month from 22, and from 26 the mask of the fields compared); args are the current date and time and
        /// the callback that asks for a simulated point at the next switching. The output is 1 from the time on up to the time
        /// off, over midnight (or the month's or year's end) where the time off comes first.
        /// </summary>
        private static void Clock(ProgramCode program, object[] args)
        {
            var off = PopUInt(program);
            var on = PopUInt(program);
            var now = (DateTime)Arg(args, 0);
            var mask = on >> 26;
            AskForSwitching(args, Reaching(now, on, mask), Reaching(now, off, mask));
            Push(program, IsOn(now, on, off, mask) ? 1u : 0u);
        }

        /// <summary>
        /// Inputs: the packed times of day of switching on and off and the days of the week (Monday in bit 0 to Sunday in
        /// bit 6); args as the clock's. The output is 1 on those days from the time on up to the time off.
        /// </summary>
        private static void ClockWeek(ProgramCode program, object[] args)
        {
            var days = PopUInt(program);
            var off = PopUInt(program);
            var on = PopUInt(program);
            var now = (DateTime)Arg(args, 0);
            var day = ((int)now.DayOfWeek + 6) % 7;
            AskForSwitching(args, Reaching(now, on, 0x07), Reaching(now, off, 0x07), now.Date.AddDays(1));
            Push(program, (days & 1u << day) != 0 && IsOn(now, on, off, 0x07) ? 1u : 0u);
        }

        private static uint Pack(DateTime time, uint mask)
        {
            uint Field(int bit, int value) => (mask & 1u << bit) != 0 ? (uint)value : 0;
            return Field(0, time.Second) | Field(1, time.Minute) << 6 | Field(2, time.Hour) << 12 | Field(3, time.Day) << 17 | Field(4, time.Month) << 22;
        }

        /// <summary>Whether the time, packed with only the fields in the mask, lies from the time on up to the time off.</summary>
        private static bool IsOn(DateTime now, uint on, uint off, uint mask)
        {
            var current = Pack(now, mask);
            on &= 0x03FFFFFF;
            off &= 0x03FFFFFF;
            return on <= off ? current >= on && current < off : current >= on || current < off;
        }

        /// <summary>
        /// The first second after <paramref name="now"/> at which the time, packed with only the fields in the mask, comes to
        /// the packed <paramref name="time"/> (within a year and a day).
        /// </summary>
        private static DateTime? Reaching(DateTime now, uint time, uint mask)
        {
            time &= 0x03FFFFFF;
            IEnumerable<int> Values(int bit, int shift, uint width, int count) =>
                (mask & 1u << bit) != 0 ? new[] { (int)(time >> shift & width) } : Enumerable.Range(0, count);
            var from = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond).AddSeconds(1);
            for (var day = from.Date; day <= from.Date.AddDays(366); day = day.AddDays(1))
            {
                if (Pack(day, mask) >> 17 != time >> 17)
                    continue;
                foreach (var hour in Values(2, 12, 0x1F, 24))
                foreach (var minute in Values(1, 6, 0x3F, 60))
                foreach (var second in Values(0, 0, 0x3F, 60))
                {
                    var moment = day.AddHours(hour).AddMinutes(minute).AddSeconds(second);
                    if (moment >= from && Pack(moment.AddSeconds(-1), mask) != time)
                        return moment;
                }
            }
            return null;
        }

        /// <summary>Asks for a simulated point at the first of the moments, through the callback args[1] where one is given.</summary>
        private static void AskForSwitching(object[] args, params DateTime?[] moments)
        {
            var next = moments.Where(item => item != null).Min();
            if (next != null)
                ((Action<DateTime>)Arg(args, 1))?.Invoke(next.Value);
        }

        #endregion
    }
}

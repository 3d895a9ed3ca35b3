/*
 * Emits relay program code that extracts single bits from one packed input variable covering a
 * range of global variable indexes. The first GenerateVariable call creates the packed RAM
 * variable, and later calls reuse it. GetInputVariable returns that variable and throws a
 * CompilerException until it exists. Each call loads the packed variable, runs shift, AND and
 * to-bit steps for the bit's offset, then stores the result into the target variable.
 */
using System;
using Owen.Compiling;
using Owen.Compiling.Export;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    internal sealed class DemultiplexerElement
    {
        private readonly ValueRange<GlobalVariableIndex> _inputIndexRange;
        private readonly VariableType _inputVariableType;
        /// <summary>
        /// -1 means the packed variable has not been created yet.
        /// </summary>
        private int _indexVariable = -1;

        public DemultiplexerElement(ValueRange<GlobalVariableIndex> inputIndexRange, VariableType inputVariableType)
        {
             _inputIndexRange = inputIndexRange;
             _inputVariableType = inputVariableType;
        }

        public void GenerateVariable(int variableId, GlobalVariableIndex inputVariableIndex, ProgramCode program, ICompiler containerErrors, ISynchronizationContext synchronization)
        {
            // The index must lie in the range given at construction, because its offset from
            // MinValue selects the bit.
            if(!_inputIndexRange.Contains(inputVariableIndex))
                throw new InvalidOperationException();

            var stackBuild = program.Stack;

            int indexVariable;
            BaseVariable variable;
            
            if(_indexVariable == -1)
            {
                // Only the first call allocates a variable index, so every extracted bit reads the
                // same packed variable.
                _indexVariable = indexVariable = program.GetNextIndexVariable();
                variable = program.CreateVariable(indexVariable, _inputVariableType, StorageType.Ram);
            }
            else
            {
                variable = program.GetVariable(_indexVariable);
            }

            ConstantElement<int>.Create(FB.LoadVarConst, variable.Id).Build(program, containerErrors, synchronization);
            // This push and the Pop after the store keep the modelled stack depth in step with the
            // emitted LOAD.
            stackBuild.PushValue(Simulator.Methods.NullBytes, () => "LOAD");

            // The offset from the first index in the range picks the bit: index 5 in a range
            // starting at 3 gives offset 2.
            GenerateConverterIntToBit(inputVariableIndex.VariableIndex - _inputIndexRange.MinValue.VariableIndex, program, containerErrors, synchronization);

            ConstantElement<int>.Create(FB.StoreVarConst, variableId).Build(program, containerErrors, synchronization);
            stackBuild.Pop();
        }

        public BaseVariable GetInputVariable(ProgramCode program)
        {
            if(_indexVariable < 0)
                throw new CompilerException(Resources.OutputBitMaskVariableNotCreated);

            return program.GetVariable(_indexVariable);
        }

        /// <summary>
        /// Each emitted block is mirrored by pushes and pops on the program's stack model, and
        /// these balance to no net change in depth.
        /// </summary>
        private static void GenerateConverterIntToBit(int factor, ProgramCode program, ICompiler containerErrors, ISynchronizationContext synchronization)
        {
            // The constant is 2 raised to the offset: offset 0 gives 1, and offset 2 gives 4.
            ConstantElement<int>.Create(FB.BitwiseRightShiftConst, (int)Math.Pow(2,factor)).Build(program, containerErrors, synchronization);
            program.PushStackValue(new byte[0], () => "STACK_LOAD" + factor);

            program.PopStackCell();
            program.PopStackCell();

            ConstantElement<object>.Create(FB.AndConst, null).Build(program, containerErrors, synchronization);
            program.PushStackValue(new byte[0], () => "AND");

            program.PopStackCell();
            ConstantElement<object>.Create(FB.ToBitConst, null).Build(program, containerErrors, synchronization);
            program.PushStackValue(new byte[0], () => "TO_BIT");
        }
    }
}

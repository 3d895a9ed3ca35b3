/*
 * Emits a copy from a variable found by index in the program being built into a variable resolved
 * from a descriptor. Unlike ElementThatCopyToVariable, both ends are resolved only at build time,
 * and both blocks are always invoked through the simulator's block table. GetOutputCount returns
 * 0, so the element reports no outputs.
 */
using Owen.Compiling;
using Owen.Compiling.Export;
using ProgramRelayFBD.Properties;
using Owen.ProgrammableRelay;
using Simulator;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    sealed class ElementThatCopyToVariableDescriptor : Element
    {
        #region Construction

        public ElementThatCopyToVariableDescriptor()
        {
        }

        public ElementThatCopyToVariableDescriptor(int sourceVariableIndex, BaseVariableInfo destVariable)
        {
            _variableInfo = destVariable;
            _tempVariableIndex = sourceVariableIndex;
        }

        #endregion

        #region BuildToProgram methods

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // The index is looked up in program at build time, so the source variable must already
            // exist there. If it does not, the build stops with a CompilerException of class
            // VariableNotInit.
            var sourceVariable = program.GetVariable(_tempVariableIndex);
            if (sourceVariable == null) throw new CompilerException(Resources.VariableNotFound, ClassError.VariableNotInit);

            ConstantElement<int>.Create(FB.GetVariable, sourceVariable.Id).Build(program, compiler, context);
            Methods.Blocks[FB.GetVariable].Invoke(program, sourceVariable);

            // Uses GetVariable, whereas ElementThatContainsUnusedVariables calls GetRealVariable
            // on its descriptor.
            var destVariable = _variableInfo.GetVariable(program);
            ConstantElement<int>.Create(FB.SetVariable, destVariable.Id).Build(program, compiler, context);
            Methods.Blocks[FB.SetVariable].Invoke(program, destVariable);
        }

        #endregion

        #region Переопределённые методы

        public override string ToString()
        {
            // The source is shown by its index because the variable itself is only known at build
            // time.
            return $"COPY from {_tempVariableIndex} to \"{_variableInfo}\"";
        }

        protected override int GetOutputCount() => 0;

        #endregion

        #region Поля

        private readonly BaseVariableInfo _variableInfo;
        private readonly int _tempVariableIndex;

        #endregion
    }
}

/*
 * Emits code that copies one variable into another. It builds a GetVariable block on the source id
 * and then a SetVariable block on the destination id. When simulation is on, each block also runs
 * right after it is built, through the simulator's block table with the matching variable.
 * AsNotSimulated gives an element that only emits the two blocks.
 */
using Owen.Compiling;
using Owen.Compiling.Export;
using Owen.ProgrammableRelay;
using Simulator;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementThatCopyToVariable : Element
    {
        #region Construction

        /// <summary>
        /// Leaves both variables null and _canSimulate false.
        /// </summary>
        public ElementThatCopyToVariable()
        {
        }

        public ElementThatCopyToVariable(BaseVariable sourceVariable, BaseVariable destVariable)
        {
            _sourceVariable = sourceVariable;
            _destVariable = destVariable;
            _canSimulate = true;
        }

        public static ElementThatCopyToVariable AsNotSimulated(BaseVariable sourceVariable, BaseVariable destVariable)
        {
            // The object initializer runs after the public constructor, so it overrides the true
            // that the constructor set. This works only because _canSimulate is not readonly.
            return new ElementThatCopyToVariable(sourceVariable, destVariable) { _canSimulate = false };
        }

        #endregion

        #region BuildToProgram methods

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // The get is built and invoked before the set, so the source read comes ahead of the
            // destination write both in the emitted program and in the simulation.
            ConstantElement<int>.Create(FB.GetVariable, _sourceVariable.Id).Build(program, compiler, context);
            if (_canSimulate)
                Methods.Blocks[FB.GetVariable].Invoke(program, _sourceVariable);

            ConstantElement<int>.Create(FB.SetVariable, _destVariable.Id).Build(program, compiler, context);
            if (_canSimulate)
                Methods.Blocks[FB.SetVariable].Invoke(program, _destVariable);
        }

        #endregion

        public override string ToString()
        {
            return $"COPY from \"{_sourceVariable}\" to \"{_destVariable}\"";
        }

        #region Fields

        private readonly BaseVariable _sourceVariable;

        private readonly BaseVariable _destVariable;

        private bool _canSimulate;

        #endregion
    }
}

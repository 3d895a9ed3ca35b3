using System.Collections.Generic;
using Owen.Compiling;
using Owen.Compiling.Export;
using Owen.ProgrammableRelay;
using Simulator;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    /// <summary>
    /// Copies the value of one variable descriptor into another; both are resolved to program
    /// variables only when the element is built. Used to carry a value between a variable and the
    /// additional variable that a container reads or writes.
    /// </summary>
    public sealed class ElementThatCopyBetweenVariableDescriptors : Element, IVariableDescriptorContainer
    {
        #region Construction

        public ElementThatCopyBetweenVariableDescriptors(BaseVariableInfo sourceVariable, BaseVariableInfo destVariable, BaseVariableInfo ownVariable)
        {
            _sourceVariable = sourceVariable;
            _destVariable = destVariable;
            _ownVariable = ownVariable;
        }

        #endregion

        #region BuildToProgram methods

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var sourceVariable = _sourceVariable.GetRealVariable(program);
            ConstantElement<int>.Create(FB.GetVariable, sourceVariable.Id).Build(program, compiler, context);
            Methods.Blocks[FB.GetVariable].Invoke(program, sourceVariable);

            var destVariable = _destVariable.GetRealVariable(program);
            ConstantElement<int>.Create(FB.SetVariable, destVariable.Id).Build(program, compiler, context);
            Methods.Blocks[FB.SetVariable].Invoke(program, destVariable);
        }

        /// <summary>
        /// Has no outputs because the copy is a side effect only.
        /// </summary>
        protected override int GetOutputCount() => 0;

        #endregion

        #region IVariableDescriptorContainer Members

        /// <summary>
        /// Yields only the additional variable this element brings into the program.
        /// </summary>
        public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            yield return _ownVariable;
        }

        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
            throw new System.NotSupportedException();
        }

        #endregion

        public override string ToString()
        {
            return $"COPY from \"{_sourceVariable}\" to \"{_destVariable}\"";
        }

        #region Fields

        private readonly BaseVariableInfo _sourceVariable;

        private readonly BaseVariableInfo _destVariable;

        private readonly BaseVariableInfo _ownVariable;

        #endregion
    }
}

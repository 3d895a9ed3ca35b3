/*
 * Adds no logic of its own and brings one variable descriptor into the build. BuildToProgram asks
 * that descriptor for its real variable in the program, and GetVariableDescriptors exposes that
 * same single descriptor.
 */
using System.Collections.Generic;
using Owen.Compiling;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementThatContainsUnusedVariables : Element, IVariableDescriptorContainer
    {
        #region Construction

        /// <summary>
        /// Leaves _variableInfo null, so GetVariableDescriptors then yields one null item.
        /// </summary>
        public ElementThatContainsUnusedVariables()
        {
        }

        public ElementThatContainsUnusedVariables(BaseVariableInfo variableInfo)
        {
            _variableInfo = variableInfo;
        }

        #endregion

        #region Builld methods

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // The returned variable is not used; only the call on program matters here.
            _variableInfo.GetRealVariable(program);
        }

        #endregion

        #region IVariableDescriptorContainer Members

        public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            yield return _variableInfo;
        }

        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
            // The held descriptor is fixed at construction and cannot be replaced through this
            // interface.
            throw new System.NotSupportedException();
        }

        #endregion

        public override string ToString()
        {
            return $"{GetType().Name} [Variable={_variableInfo}]";
        }

        #region Поля

        private readonly BaseVariableInfo _variableInfo;

        #endregion
    }
}

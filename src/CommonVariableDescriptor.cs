/*
 * Wraps a BaseVariableInfo as a VariableInfoBaseDecorator: InfoVariable returns the wrapped object
 * unchanged, ToString shows its NameVariable, and Dispose releases nothing.
 */
using System;

namespace ProgramRelayFBD
{
    public class CommonVariableDescriptor : VariableInfoBaseDecorator, IDisposable
    {
        private readonly BaseVariableInfo _infoVariable;

        public CommonVariableDescriptor(BaseVariableInfo infoVariable)
        {
            _infoVariable = infoVariable;
        }

        public override BaseVariableInfo InfoVariable
        {
            get { return _infoVariable; }
        }

        public override string ToString()
        {
            return _infoVariable.NameVariable;
        }

        public void Dispose()
        {
        }
    }
}

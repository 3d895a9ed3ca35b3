/*
 * A single shared decorator standing for no variable: the private constructor allows only
 * Instance, and InfoVariable always returns EmptyVariableInfo.Instance, hidden from property
 * browsing.
 */
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using System.ComponentModel;

namespace ProgramRelayFBD
{
    internal sealed class EmptyVariableDecorator : VariableInfoBaseDecorator
    {
        private static readonly EmptyVariableDecorator _instance = new EmptyVariableDecorator();
        private EmptyVariableDecorator()
        {
        }

        internal static EmptyVariableDecorator Instance { get { return _instance; } }

        [Browsable(false)]
        public override BaseVariableInfo InfoVariable { get { return EmptyVariableInfo.Instance; } }
    }
}

/*
 * Looks up a variable by its descriptor, and may return null.
 */
using ProgramRelayFBD.Annotations;

namespace ProgramRelayFBD
{
    interface IVariableCollectionContainer
    {
        [CanBeNull] Owen.ProgrammableRelay.BaseVariable GetVariable(BaseVariableInfo variableDescriptor);
    }
}

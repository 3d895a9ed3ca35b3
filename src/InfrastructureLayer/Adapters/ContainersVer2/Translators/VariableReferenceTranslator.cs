/*
 * Maps a visualization binding direction one to one onto the matching ReferenceAction, and any
 * other value throws NotSupportedException.
 */
using Owen.ProgrammableRelay;
using VisualizationContext.Messages;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Translators;

public sealed class VariableReferenceTranslator
{
    internal static ReferenceAction FromVisualizationContext(VariableBindingDirection bindingDirection)
    {
        return bindingDirection switch
        {
            VariableBindingDirection.InputOutput => ReferenceAction.InputOutput,
            VariableBindingDirection.In => ReferenceAction.In,
            VariableBindingDirection.Out => ReferenceAction.Out,
            _ => throw new System.NotSupportedException()
        };
    }
}

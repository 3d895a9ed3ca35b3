using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

/// <summary>
/// Reduces the external references of one kind that a variable has to the one action the program must reserve for.
/// </summary>
public sealed class DetermineReferenceActionService
{
    /// <summary>
    /// The widest action of the screens' references: <see cref="ReferenceAction.Bidirectional"/> when a screen writes the
    /// variable back, else <see cref="ReferenceAction.Listener"/> when one follows its changes, else
    /// <see cref="ReferenceAction.Init"/> when one only takes its value; <see cref="ReferenceAction.Nope"/> without references.
    /// </summary>
    public ReferenceAction DetermineByReferencesFromVisualization(IEnumerable<VariableReferenceFromVisualization> references)
    {
        var actions = references.Select(item => item.ReferenceAction).ToList();
        foreach (var action in new[] { ReferenceAction.Bidirectional, ReferenceAction.Listener, ReferenceAction.Init })
        {
            if (actions.Contains(action))
            {
                return action;
            }
        }

        return ReferenceAction.Nope;
    }

    /// <summary>
    /// A variable the master Modbus uses as a command is set up once, whatever the number of its references;
    /// <see cref="ReferenceAction.Nope"/> without references.
    /// </summary>
    public ReferenceAction DetermineByReferencesFromMasterModbus(IEnumerable<VariableReferenceFromMasterModbus> references) =>
        references.Any() ? ReferenceAction.Init : ReferenceAction.Nope;
}

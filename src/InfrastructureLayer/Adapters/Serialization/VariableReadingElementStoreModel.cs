/*
 * Stores an element that reads a variable: the common element data, the referenced variable's id,
 * the ids of connected elements and a version number. From and CreateElementSnapshot convert it to
 * and from ElementVariableSnapshot field by field.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class VariableReadingElementStoreModel : BaseElementStoreModel
{
    public ElementStoreModel ElementModel { get; init; } = null!;

    public Guid VariableInfoUId { get; init; }

    public Guid[] ConnectedElements { get; init; } = null!;

    /// <summary>
    /// Version is carried through unchanged. This model neither checks nor raises it.
    /// </summary>
    public uint Version { get; init; }
    
    /// <summary>
    /// The value 1 counts only among element kinds; other store families, such as the custom path
    /// primitive, also use 1.
    /// </summary>
    public override int Discriminator => 1;

    internal static VariableReadingElementStoreModel From(ElementVariableSnapshot snapshot) =>
        new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            VariableInfoUId = snapshot.VariableInfoUId,
            ConnectedElements = snapshot.ConnectedElements,
            Version = snapshot.Version
        };

    /// <summary>
    /// Positional order: element snapshot, variable id, connected elements, version.
    /// </summary>
    public ElementVariableSnapshot CreateElementSnapshot() =>
        new
            (
                ElementModel.CreateElementSnapshot(),
                VariableInfoUId,
                ConnectedElements,
                Version);
}

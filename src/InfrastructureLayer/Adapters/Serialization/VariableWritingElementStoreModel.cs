/*
 * Stores an element that writes a variable: the common element data, the target variable's id, a
 * store mode, a float tolerance and a version. From copies an ElementVarStoreSnapshot into this
 * model, and CreateElementSnapshot builds one back from the same fields.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class VariableWritingElementStoreModel : BaseElementStoreModel
{
    public ElementStoreModel ElementModel { get; init; } = null!;

    public Guid VariableInfoUId { get; init; }

    public ProgramRelayFBD.StoreMode StoreMode { get; init; }

    /// <summary>
    /// Tolerance is kept as given; no range is checked here.
    /// </summary>
    public float Tolerance { get; init; }

    public uint Version { get; init; }

    /// <summary>
    /// Discriminator 7 is this element kind's tag. It must stay distinct from the reading element's
    /// 1 and the dynamic elements' 2 and 3.
    /// </summary>
    public override int Discriminator => 7;

    internal static VariableWritingElementStoreModel From(ElementVarStoreSnapshot snapshot) =>
        new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            VariableInfoUId = snapshot.VariableInfoUId,
            StoreMode = snapshot.StoreMode,
            Tolerance = snapshot.Tolerance,
            Version = snapshot.Version
        };

    /// <summary>
    /// Positional order: element snapshot, variable id, store mode, tolerance, version.
    /// </summary>
    public ElementVarStoreSnapshot CreateElementSnapshot() =>
        new
            (
                ElementModel.CreateElementSnapshot(),
                VariableInfoUId,
                StoreMode,
                Tolerance,
                Version
            );
}

/*
 * Stores a dynamic output element: the common element data nested in ElementModel, plus the output
 * variable index, module and company names, optional serialized data, a bit mask flag and an
 * execution order. From copies the snapshot's fields, and CreateElementSnapshot passes them back.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class OutputDynamicStoreModel : BaseElementStoreModel
{
    public ElementStoreModel ElementModel { get; init; } = null!;

    public int OutputVariableIndex { get; init; }

    public string ModuleName { get; init; } = null!;

    public string Company { get; init; } = null!;

    public string? ModelSerializedData { get; init; }

    public bool? UsedBitMask { get; init; }

    /// <summary>
    /// Unlike the input model, the output model keeps an execution order and stores no variable
    /// type extension.
    /// </summary>
    public int OrderExecution { get; init; }
    
    /// <summary>
    /// Discriminator 3 marks this element kind among the element store models.
    /// </summary>
    public override int Discriminator => 3;

    internal static OutputDynamicStoreModel From(OutputDynamicElementSnapshot snapshot) =>
        new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            OutputVariableIndex = snapshot.OutputVariableIndex,
            ModuleName = snapshot.ModuleName,
            Company = snapshot.Company,
            ModelSerializedData = snapshot.ModelSerializedData,
            UsedBitMask = snapshot.UsedBitMask,
            OrderExecution = snapshot.OrderExecution
        };

    /// <summary>
    /// Arguments are positional: UsedBitMask and OrderExecution come before ModelSerializedData.
    /// </summary>
    public OutputDynamicElementSnapshot CreateElementSnapshot() =>
        new
            (
                ElementModel.CreateElementSnapshot(),
                OutputVariableIndex,
                ModuleName,
                Company,
                UsedBitMask,
                OrderExecution,
                ModelSerializedData);
}

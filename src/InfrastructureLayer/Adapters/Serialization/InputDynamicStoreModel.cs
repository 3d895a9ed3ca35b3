/*
 * Stores a dynamic input element. It nests the common element data in ElementModel and adds the
 * input variable index, module and company names, optional serialized model data, a bit mask flag
 * and an optional variable type extension. From flattens the extension into its name and an array
 * of value-to-type matches. CreatElementSnapshot rebuilds the extension from those two fields.
 */
using System.Linq;
using Owen.General;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class InputDynamicStoreModel : BaseElementStoreModel
{
    public ElementStoreModel ElementModel { get; init; } = null!;

    public int InputVariableIndex { get; init; }

    public string ModuleName { get; init; } = null!;

    public string Company { get; init; } = null!;

    public string? ModelSerializedData { get; init; }
    
    public string? VariableTypeExtensionName { get; init; }
    
    public VariableTypeExtension.ValueToType[]? ValueToTypes { get; init; }
    
    public bool? UsedBitMask { get; init; }

    /// <summary>
    /// Discriminator 2 marks this element kind among the element store models.
    /// </summary>
    public override int Discriminator => 2;

    internal static InputDynamicStoreModel From(InputDynamicElementSnapshot snapshot) =>
        new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            InputVariableIndex = snapshot.InputVariableIndex,
            ModuleName = snapshot.ModuleName,
            Company = snapshot.Company,
            ModelSerializedData = snapshot.ModelSerializedData,
            UsedBitMask = snapshot.UsedBitMask,
            VariableTypeExtensionName = snapshot.TypeExtension?.Name,
            ValueToTypes = snapshot.TypeExtension?.Matches.ToArray()
        };

    public InputDynamicElementSnapshot CreatElementSnapshot()
    {
        // An empty or null name yields no extension, even when matches were stored. When a name is
        // present, ValueToTypes must be non-null, or ToList throws.
        var typeExtension = string.IsNullOrEmpty(VariableTypeExtensionName)
            ? null
            : new VariableTypeExtension
            {
                Name = VariableTypeExtensionName,
                Matches = ValueToTypes!.ToList()
            };
        // Arguments are positional: the type extension and bit mask come before
        // ModelSerializedData here, unlike the property order.
        return new InputDynamicElementSnapshot(
            ElementModel.CreateElementSnapshot(),
            InputVariableIndex,
            ModuleName,
            Company,
            typeExtension,
            UsedBitMask,
            ModelSerializedData);
    }
}

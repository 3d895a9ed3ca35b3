/*
 * Flat serializable record of a container input/output parameter description, with its limits and
 * default value kept as strings. From copies all seven fields one by one from the domain
 * description.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;


namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public class InputOutputParameterStoreModel
{
    public string MaxValue { get; init; }
    public string MinValue { get; init; }
    public int UniqueId { get; init; }
    public string DefaultValue { get; init; }
    public string ContainerName { get; init; }
    public string PropertyName { get; init; }
    public string Name { get; init; }

    internal static InputOutputParameterStoreModel From(ContainerInputOutputParameterDescription model)
    {
        return new InputOutputParameterStoreModel
        {
            Name = model.Name,
            ContainerName = model.ContainerName,
            DefaultValue = model.DefaultValue,
            UniqueId = model.UniqueId,
            MinValue = model.MinValue,
            MaxValue = model.MaxValue,
            PropertyName = model.PropertyName
        };
    }
}

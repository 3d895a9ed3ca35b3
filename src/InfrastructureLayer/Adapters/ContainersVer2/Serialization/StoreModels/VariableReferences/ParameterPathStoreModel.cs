/*
 * Stores a parameter's location as a container name, a parameter name and a path of catalog names.
 * From copies these from a ParameterPathSnapshot, and CreateParameterPathSnapshot rebuilds the
 * snapshot from the same three strings in that order.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences
{
    public class ParameterPathStoreModel
    {
        public string ContainerName { get; init; }

        public string ParameterName { get; init; }

        public string PathFromCatalogNames { get; init; }

        internal static ParameterPathStoreModel From(ParameterPathSnapshot snapshot)
            => new()
            {
                ContainerName = snapshot.ContainerName,
                ParameterName = snapshot.ParameterName,
                PathFromCatalogNames = snapshot.PathFromCatalogNames
            };

        public ParameterPathSnapshot CreateParameterPathSnapshot()
            => new(ContainerName, ParameterName, PathFromCatalogNames);
    }
}

/*
 * Stores a parameter linked to a variable: its id, its minimum and maximum as strings, and its
 * path as a nested ParameterPathStoreModel. From maps the snapshot's MinimumValue and MaximumValue
 * onto the Parameter-prefixed properties and converts the path.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences
{
    public class ParameterThatLinkedWithVariableStoreModel
    {
        public int ParameterUniqueId { get; init; }

        public string ParameterMinValue { get; init; }

        public string ParameterMaxValue { get; init; }

        public ParameterPathStoreModel ParameterPathModel { get; init; }

        internal static ParameterThatLinkedWithVariableStoreModel From(ParameterThatLinkedWithVariableSnapshot snapshot)
            => new()
                {
                    ParameterUniqueId = snapshot.ParameterUniqueId,
                    ParameterMaxValue = snapshot.MaximumValue,
                    ParameterMinValue = snapshot.MinimumValue,
                    ParameterPathModel = ParameterPathStoreModel.From(snapshot.ParameterPath)
                };

        /// <summary>
        /// The path is rebuilt first. The constructor takes the minimum before the maximum, so
        /// swapping the two strings would still compile.
        /// </summary>
        public ParameterThatLinkedWithVariableSnapshot CreateParameterThatLinkedWithVariableSnapshot()
            => new(ParameterUniqueId, ParameterPathModel.CreateParameterPathSnapshot(),
                ParameterMinValue, ParameterMaxValue);
    }
}

/*
 * Stores one container's changes as its name and an array of node value models. From flattens a
 * ContainerChangesSnapshot into this form. CreateDifferenceSnapshot rebuilds the snapshot by
 * wrapping each restored value snapshot in a DescriptionNodeValue.
 */
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using Owen.DeviceContainersVer2.ValueObjects;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences
{
    public class ContainerChangesStoreModel : BaseDeviceDifferencesStoreModel
    {
        public string ContainerName { get; init; }

        public DescriptionNodeValueStoreModel[] ValueModels { get; init; }

        /// <summary>
        /// Constant 1 marks this type among the device difference store models.
        /// </summary>
        public override int Discriminator => 1;

        internal static ContainerChangesStoreModel From(ContainerChangesSnapshot snapshot)
            => new()
            {
                ContainerName = snapshot.ContainerName,
                ValueModels = snapshot.NodeValues.Select(DescriptionNodeValueStoreModel.From).ToArray()
            };

        /// <summary>
        /// The Select is lazy, so the DescriptionNodeValue objects are created only when the
        /// snapshot's sequence is enumerated.
        /// </summary>
        public ContainerChangesSnapshot CreateDifferenceSnapshot()
            => new (ContainerName,
                ValueModels.Select(item => new DescriptionNodeValue(item.CreateDescriptionNodeValueSnapshot())));
    }
}

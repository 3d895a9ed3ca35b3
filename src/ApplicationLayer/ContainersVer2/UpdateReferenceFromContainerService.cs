/*
 * Renames a container reference's parameter from the stored container models when they hold a
 * matching value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.ValueObjects;


// ReSharper disable once CheckNamespace
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public sealed class UpdateReferenceFromContainerService : IUpdateReferenceFromContainerService
{
    public void UpdateFromStoreModels(VariableReferenceFromContainer reference, 
        IEnumerable<IContainerModel> storeModels)
    {
        // Unlike the lookup in UpdateContainerStoreModelService, the container name here must
        // match exactly, using an ordinal, case-sensitive comparison.
        var containerModel = storeModels.FirstOrDefault(item =>
            string.Equals(item.ContainerName, reference.Parameter.ContainerName, StringComparison.Ordinal));

        // The value comes from the first entry with the same parameter id whose property name
        // passes IsDisplayNameProperty. A missing model, a missing entry or a null value leaves
        // the reference untouched.
        var value = containerModel?.GetValues().FirstOrDefault(item =>
            reference.Parameter.ParameterUniqueId == item.ParameterId && 
            IsDisplayNameProperty(item.PropertyName))?.Value;

        if (value != null)
            reference.ChangeParameterName(value);
    }

    /// <summary>
    /// A property qualifies purely by the prefix of its name.
    /// </summary>
    private static bool IsDisplayNameProperty(string propertyName) => propertyName.StartsWith("M0x8");
}

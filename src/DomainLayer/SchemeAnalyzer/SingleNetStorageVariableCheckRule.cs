/*
 * Scheme analysis rule for a single network storage: each network-reading element's variable is
 * checked through the base class against the register range of the one NetworkReading storage.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer;

internal class SingleNetStorageVariableCheckRule : NetStorageVariableCheckRule
{
    private readonly StorageDescription _storageDescription;

    public SingleNetStorageVariableCheckRule(
            IEnumerable<StorageDescription> netStorages,
            BaseRule nextRule = null)
            : base(nextRule)
    {
        // Exactly one NetworkReading storage must be present, because Single throws on none or
        // several; a null sequence already fails inside ToArray.
        _storageDescription = (netStorages.ToArray() ?? throw new ArgumentNullException(nameof(netStorages)))
                .Single(s => s.StorageType == StorageType.NetworkReading) ??
                              throw new ArgumentNullException(nameof(netStorages));
    }

    internal override void ExecuteRule(Element element)
    {
        if (!(element is ElementNetReading elementNetReading))
        {
            return;
        }

        // Exactly one descriptor is expected, and descriptors that are not NetworkVariableInfo are
        // skipped.
        if (!(elementNetReading.GetVariableDescriptors().Single() is NetworkVariableInfo networkVariableInfo))
        {
            return;
        }

        _storageDescription.GetRegisterRange(out int minimumAddress, out int registerCount);

        CheckIfWithinStorageBounds(element, networkVariableInfo, minimumAddress, registerCount);
    }
}

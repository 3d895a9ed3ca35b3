/*
 * Scheme analysis rule for devices with separate network storages for reading and writing. It
 * picks the storage that matches the element's kind and passes that storage's register range to
 * the base class bounds check for the element's network variable.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer;

internal class SeparatedNetStorageVariableCheckRule : NetStorageVariableCheckRule
{
    private readonly StorageDescription _inputStorage;

    private readonly StorageDescription _outputStorage;

    public SeparatedNetStorageVariableCheckRule(
            IEnumerable<StorageDescription> storages,
            BaseRule nextRule = null)
            : base(nextRule)
    {
        if (storages is null)
        {
            throw new ArgumentNullException(nameof(storages));
        }

        var storageList = storages.ToList();

        // Exactly two storages are required, and Single below needs one of each type: two reading
        // storages pass this count but throw in Single.
        if (storageList.Count() != 2)
        {
            throw new ArgumentException();
        }

        _inputStorage = storageList.Single(s => s.StorageType == StorageType.NetworkReading);
        _outputStorage = storageList.Single(s => s.StorageType == StorageType.NetworkWriting);
    }

    internal override void ExecuteRule(Element element)
    {
        if (!(element is ElementNetReading elementNetReading))
        {
            return;
        }

        if (!(elementNetReading.GetVariableDescriptors().Single() is NetworkVariableInfo networkVariableInfo))
        {
            return;
        }

        // The element already passed the reading-type test, so it gets the writing storage only if
        // it is also an ElementNetWriting.
        StorageDescription storageDescription = element is ElementNetWriting ? _outputStorage : _inputStorage;

        storageDescription.GetRegisterRange(out int minimumAddress, out int registerCount);

        CheckIfWithinStorageBounds(element, networkVariableInfo, minimumAddress, registerCount);
    }
}

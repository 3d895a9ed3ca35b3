/*
 * Writes consistency data into a named container: one catalog entry per additional file, holding
 * the file's name and a CRC of its bytes. SetupConsistenceData loads the container and requires
 * exactly one node catalog, one descriptors section and one properties section. It checks the
 * descriptors, then the properties, then adds entries for each file record and stores the
 * container back. Each entry has property nodes under the root node and three descriptors, and the
 * two halves are linked by a shared 1-based file number. EmptyConsistencyService implements the
 * same interface with an empty body, so calling it changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.Services;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Properties;
using Owen.MxProtocolCommon.Cryptography;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

internal sealed class EmptyConsistencyService : ISetupConsistenceData
{
    public void SetupConsistenceData(IAdditionalFileRecordRepository filesRepository) { }
}

/// <summary>
/// Срвис записи файлов согласованности данных в контейнер контроллера
/// </summary>
internal sealed class SetupConsistenceDataService : ISetupConsistenceData
{
    /// <summary>
    /// Opening attributes that ValidateProperties looks up by exact, case-sensitive match, and each
    /// must occur exactly once.
    /// </summary>
    private const string ConsistencyPropertiesRootNodeName = "ROOTNODE";
    private const string ConsistencyDescriptorsRootNodeName = "DES_ROOT";

    private const string FileCatalogPropertyName = "FILE_KAT";
    private const string FileHashPropertyName = "FILE_HASH";
    private const string FileNamePropertyName = "FILE_NAME";
    /// <summary>
    /// Shared by all instances and used only to hash file contents in CreateDescriptor.
    /// </summary>
    private static readonly CrcGenerator _hashGenerator = new CrcGenerator(0x04C11DB7, 0xFFFFFFFF);

    /// <summary>
    /// Used to load the container and as the whole message of most validation exceptions.
    /// </summary>
    private readonly string _consistencyContainerName;
    private readonly IContainerRepository _containerRepository;
    /// <summary>
    /// Each descriptor takes the next id from here, so every file uses three ids, drawn in the
    /// order catalog, name, hash.
    /// </summary>
    private readonly UniqueIdManager _idManager;

    public SetupConsistenceDataService(string consistencyContainerName, IContainerRepository containerRepository,
        UniqueIdManager idManager)
    {
        _consistencyContainerName = consistencyContainerName;
        _containerRepository = containerRepository
                               ?? throw new ArgumentNullException(nameof(containerRepository));
        _idManager = idManager ?? throw new ArgumentNullException(nameof(idManager));
    }

    public void SetupConsistenceData(IAdditionalFileRecordRepository filesRepository)
    {
        if (filesRepository == null)
        {
            throw new ArgumentNullException(nameof(filesRepository));
        }

        // A missing container fails with only its name as the message.
        ContainerDescriptor container =
            _containerRepository.LoadContainerByName(_consistencyContainerName)
            ?? throw new InvalidOperationException(_consistencyContainerName);

        // SingleOrDefault also throws if there is more than one node catalog, so both zero and
        // several catalogs fail before anything is changed.
        DescriptionItem rootNode = container.GetNodeCatalogs().SingleOrDefault()
                                   ?? throw new InvalidOperationException(
                                       string.Format(Resources.ConsistencyValidationErrorMissingRootNode,
                                           _consistencyContainerName));

        DescriptionItem descriptors = container.GetDescriptorsSections().SingleOrDefault()
                                      ?? throw new InvalidOperationException(_consistencyContainerName);
        DescriptionItem properties = container.GetPropertiesSections().SingleOrDefault()
                                     ?? throw new InvalidOperationException(_consistencyContainerName);
        // Both checks run before any entry is added, so a container that fails validation is never
        // partly filled; changes stay in memory until StoreContainer.
        ValidateDescriptors(descriptors);
        ValidateProperties(properties);
        CreateContainerEntries(filesRepository, rootNode, descriptors);
        _containerRepository.StoreContainer(container);
    }

    private void CreateContainerEntries(IAdditionalFileRecordRepository filesRepository, DescriptionItem rootNode,
        DescriptionItem descriptors)
    {
        // The list is materialized so the index can give the file number; with no records nothing
        // is added, but the container is still stored.
        List<AdditionalFileRecord> filesList = filesRepository.GetAllRecords().ToList();
        for (var i = 0; i < filesList.Count; i++)
        {
            AdditionalFileRecord record = filesList[i];
            // The number is 1-based. The third record (i = 2) gets DES_FILE_HASH_3,
            // DES_FILE_NAME_3 and DES_FILE_KAT_3 here, and VAL_FILE_NAME_3 and VAL_FILE_HASH_3 in
            // CreateProperty.
            int fileNumber = i + 1;
            var descriptorsNames = (
                $"DES_FILE_HASH_{fileNumber}",
                $"DES_FILE_NAME_{fileNumber}",
                $"DES_FILE_KAT_{fileNumber}"
            );
            CreateProperty(rootNode, fileNumber, descriptorsNames);
            CreateDescriptor(record, descriptorsNames, descriptors);
        }
    }

    private void ValidateProperties(DescriptionItem rootProperty)
    {
        var properties = rootProperty.Children.ToList();
        // This is a quick count check that throws with only the container name; the named lookups
        // below then require all four properties.
        if (properties.Count < 3)
        {
            throw new InvalidOperationException(_consistencyContainerName);
        }

        bool ValidateRootNode()
        {
            return properties.SingleOrDefault(p => p.OpeningAttributes == ConsistencyPropertiesRootNodeName)
                   != null;
        }

        bool ValidateFileCatalog()
        {
            return properties.SingleOrDefault(p => p.OpeningAttributes == FileCatalogPropertyName) != null;
        }

        if (!ValidateRootNode())
        {
            throw new InvalidOperationException(string.Format(Resources.ConsistencyValidationErrorMissingProperty,
                _consistencyContainerName, ConsistencyPropertiesRootNodeName));
        }

        if (!ValidateFileCatalog())
        {
            throw new InvalidOperationException(string.Format(Resources.ConsistencyValidationErrorMissingProperty,
                _consistencyContainerName, FileCatalogPropertyName));
        }

        // If the name occurs twice, SingleOrDefault throws its own InvalidOperationException
        // instead of the resource message.
        DescriptionItem hashProperty = properties.SingleOrDefault(p => p.OpeningAttributes == FileHashPropertyName)
                                       ?? throw new InvalidOperationException(
                                           string.Format(Resources.ConsistencyValidationErrorMissingProperty,
                                               _consistencyContainerName, FileHashPropertyName));
        DescriptionItem nameProperty = properties.SingleOrDefault(p => p.OpeningAttributes == FileNamePropertyName)
                                       ?? throw new InvalidOperationException(
                                           string.Format(Resources.ConsistencyValidationErrorMissingProperty,
                                               _consistencyContainerName, FileNamePropertyName));

        void ValidateHashType()
        {
            // TYPE must be "unsigned" in any case, and SIZE is compared as text, so it must be
            // exactly "4"; "0x4" would fail.
            if (!hashProperty.GetPropertyValue("TYPE").Equals("unsigned",
                    StringComparison.OrdinalIgnoreCase)
                || hashProperty.GetPropertyValue("SIZE") != "4")
            {
                throw new InvalidOperationException(string.Format(Resources.ConsistencyValidationErrorHashTypeMismatch,
                    _consistencyContainerName));
            }
        }

        void ValidateNameType()
        {
            // SIZE must be the literal text "0x20", so "32" fails even though it is the same
            // number; TYPE is upper-cased, so "string" passes.
            if (nameProperty.GetPropertyValue("TYPE").ToUpper() != "STRING"
                || nameProperty.GetPropertyValue("SIZE") != "0x20")
            {
                throw new InvalidOperationException(string.Format(Resources.ConsistencyValidationErrorNameTypeMismatch,
                    _consistencyContainerName));
            }
        }

        void ValidateIfPropertyIsInput(DescriptionItem property)
        {
            string read = property.GetPropertyValue("READ");
            string write = property.GetPropertyValue("WRITE");
            // Both READ and WRITE must be "YES", ignoring case; the message names the offending
            // property.
            if (read.ToUpper() != "YES" || write.ToUpper() != "YES")
            {
                throw new InvalidOperationException(string.Format(Resources.ConsistencyValidationErrorNodesMustBeInputs,
                    _consistencyContainerName, property.OpeningAttributes));
            }
        }

        // The order of these checks decides which error the user sees when several are wrong.
        ValidateHashType();
        ValidateNameType();
        ValidateIfPropertyIsInput(hashProperty);
        ValidateIfPropertyIsInput(nameProperty);
    }

    private void ValidateDescriptors(DescriptionItem descriptors)
    {
        // Requires at least one child and exactly one DES_ROOT descriptor; the lookup only checks
        // that it exists.
        if (descriptors.Children.Count < 1)
        {
            throw new InvalidOperationException(_consistencyContainerName);
        }
        var rootDescriptor = descriptors.Children.SingleOrDefault(d =>
                                 d.OpeningAttributes == ConsistencyDescriptorsRootNodeName)
                             ?? throw new InvalidOperationException(_consistencyContainerName);
    }

    /// <summary>
    /// Builds a NODE_KAT node for FILE_KAT with VALUE "NULL" and appends it under the root node. It
    /// holds a name node and a hash node, and each points to its descriptor by name, so the tuple
    /// must match the one given to CreateDescriptor.
    /// </summary>
    internal static void CreateProperty(
        DescriptionItem rootNode,
        int fileNumber,
        (string hash, string name, string catalog) descriptorsNames)
    {
        var fileCatalog = new DescriptionItem("NODE_KAT")
            .SetPropertyValue("PROPERTY", FileCatalogPropertyName)
            .SetPropertyValue("VALUE", "NULL")
            .SetPropertyValue("DESCRIPTOR",
                descriptorsNames.catalog);
        
        var fileName = new DescriptionItem("NODE")
            .SetPropertyValue("PROPERTY", FileNamePropertyName)
            .SetPropertyValue("VALUE", $"VAL_FILE_NAME_{fileNumber}")
            .SetPropertyValue("DESCRIPTOR", descriptorsNames.name);
        var fileHash = new DescriptionItem("NODE")
            .SetPropertyValue("PROPERTY", FileHashPropertyName)
            .SetPropertyValue("VALUE", $"VAL_FILE_HASH_{fileNumber}")
            .SetPropertyValue("DESCRIPTOR", descriptorsNames.hash);

        fileCatalog.Children.Add(fileName);
        fileCatalog.Children.Add(fileHash);

        rootNode.Children.Add(fileCatalog);
    }

    private void CreateDescriptor(AdditionalFileRecord record,
        (string hashDescriptor, string nameDescriptor, string catalogDescriptor) descriptorsNames,
        DescriptionItem descriptors)
    {
        // The catalog descriptor gets only an id and no default value.
        var fileCatalog = new DescriptionItem("DESCRIPTOR") { OpeningAttributes = descriptorsNames.catalogDescriptor };
        fileCatalog.SetPropertyValue("M0x0d", _idManager.GetNextIdAsUnsigned().ToString());

        var fileName = new DescriptionItem("DESCRIPTOR") { OpeningAttributes = descriptorsNames.nameDescriptor };
        var fileNameDescriptor = new DescriptorSection(fileName, null);
        // The name is wrapped in double quotes, so a record named a.txt gives the default "a.txt"
        // with the quotes included.
        fileNameDescriptor.SetDefaultValue($"\"{record.Name}\"");
        fileName.SetPropertyValue("M0x0d", _idManager.GetNextIdAsUnsigned().ToString());

        var fileHash = new DescriptionItem("DESCRIPTOR") { OpeningAttributes = descriptorsNames.hashDescriptor };
        // The CRC runs over the file's full bytes, and its text form becomes the hash descriptor's
        // default value.
        var hashString = _hashGenerator.Compute(record.Data.ToArray()).ToString();
        var fileHashDescriptor = new DescriptorSection(fileHash, null);
        fileHashDescriptor.SetDefaultValue(hashString);
        fileHash.SetPropertyValue("M0x0d", _idManager.GetNextIdAsUnsigned().ToString());

        // Appended after all existing children in catalog, name, hash order, the same order as the
        // ids.
        descriptors.Children.Add(fileCatalog);
        descriptors.Children.Add(fileName);
        descriptors.Children.Add(fileHash);
    }
}

/*
 * Caches container section lists per name, and the logic container separately, hands out clones
 * stamped with a per-name version, and writes stored containers to device files. A store whose
 * content hash differs from the cached copy must carry the version the caller loaded. The counter
 * then moves up by one, and it is restored if the file write fails. A caller storing changed
 * content with an older version gets ContainerHasBeenChangedException.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using Owen.DeviceContainersVer2;
    using Owen.DeviceContainersVer2.Services;
    using Owen.General;
    using Owen.ProgrammableRelay.Containers;
    using DomainLayer.ContainersVer2;
    using DomainLayer.ContainersVer2.Exceptions;
    using DomainLayer.ContainersVer2.Model;
    using ProgramRelayFBD.Elements.DynamicElements;
    using Owen.ProgrammableRelay.ContainersVer2;
    using Owen.ProgrammableRelay;

    public class ContainerRepository : IContainerRepository
    {
        private const string LogicContainerName = "Logic";
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepo;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        /// <summary>
        /// Holds the per-name version counters, with the logic container keyed by
        /// LogicContainerName; an entry appears on first load or store.
        /// </summary>
        private readonly Dictionary<string, uint> _versions;
        /// <summary>
        /// Holds the last loaded or successfully stored sections per name, which serve as the
        /// baseline for change detection.
        /// </summary>
        private readonly Dictionary<string, IList<DescriptionItem>> _containers;
        /// <summary>
        /// Loaded once from the template and replaced after each successful logic store.
        /// </summary>
        private IList<DescriptionItem> _logicContainerDescriptor;

        public ContainerRepository(
            IContainerTemplateRepository containerTemplateRepository,
            IDescriptionItemRepository descriptionItemRepository,
            IDeviceDescriptionRepository deviceDescriptionRepo)
        {
            _containerTemplateRepository = containerTemplateRepository;
            _descriptionItemRepository = descriptionItemRepository;
            _deviceDescriptionRepo = deviceDescriptionRepo;
            _versions = new Dictionary<string, uint>();
            _containers = new Dictionary<string, IList<DescriptionItem>>();
        }

        public ContainerDescriptor LoadContainerByName(string containerName)
        {
            if (containerName == null) throw new ArgumentNullException(nameof(containerName));

            var version = GetCurrentVersion(containerName);
            if (_containers.TryGetValue(containerName, out var descriptor))
            {
                // A clone is handed out so that caller edits do not alter the cached baseline that
                // IsContainerChanged hashes against.
                return new ContainerDescriptor(descriptor.Clone())
                {
                    Version = version
                };
            }

            descriptor =
                _containerTemplateRepository.LoadContainerByName(containerName, _deviceDescriptionRepo).GetAllSections().ToList();
            _containers.Add(containerName, descriptor);
            return new ContainerDescriptor(descriptor.Clone())
            {
                Version = version
            };
        }

        public ContainerDescriptor LoadLogicContainer()
        {
            var version = GetCurrentVersion(LogicContainerName);

            if (_logicContainerDescriptor == null)
            {
                _logicContainerDescriptor = _containerTemplateRepository.LoadLogicContainer(_deviceDescriptionRepo).GetAllSections().ToList();
            }
            var container = ContainerDescriptor.CreateLogicContainer(_logicContainerDescriptor.Clone());
            container.Version = version;
            return container;
        }

        public void StoreContainer(ContainerDescriptor containerDescriptor)
        {
            var name = containerDescriptor.Name;
            var container = containerDescriptor.GetAllSections().ToList();
            // A container that was never loaded or stored is not cached, so it counts as unchanged
            // and its version is not checked.
            var changed = IsContainerChanged(name, container);
            if (changed)
            {
                // Throws before any write if the descriptor's version is stale, e.g. loaded at 3
                // while the counter is already 4.
                IncrementStoreVersion(name, containerDescriptor.Version);
            }

            var stored = false;
            try
            {
                // Searches every family, main and extensions, for a container description with
                // this name; DeviceDescriptionRepository requires these names to be unique.
                var (deviceFamily, containerDescription) = _deviceDescriptionRepo
                    .LoadAllDevicesFamilies()
                    .FindContainerDescriptionByName(name);

                _descriptionItemRepository.StoreToFileWithTemplateCreating(container,
                    Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, deviceFamily.BaseDirectory, containerDescription.DetailDescriptorFileName));
                // The cache is updated only after the file is written, so a failed write keeps the
                // old baseline.
                _containers[name] = container;
                stored = true;
            }
            catch (ContainerDescriptionNotFoundException)
            {
                // This is thrown from a catch clause, so the InvalidOperationException handler
                // below does not intercept it.
                throw new InvalidOperationException(string.Format(Properties.Resources.ContainerDescriptionNotFound, name));
            }
            catch (InvalidOperationException)
            {
                // Any InvalidOperationException from the lookup or the write is reported as a
                // missing container file for this name.
                throw new InvalidOperationException(string.Format(Properties.Resources.ContainerFileNotDefined, name));
            }
            finally
            {
                // Undoes the increment when the write did not finish: storing with version 3
                // raises the counter to 4, and a failed write sets it back to 3 so the same caller
                // can retry.
                if (changed && !stored)
                {
                    _versions[name] = containerDescriptor.Version;
                }
            }
        }

        public void StoreLogicContainer(ContainerDescriptor logicDescriptor)
        {
            var container = logicDescriptor.GetAllSections().ToList();
            // The logic container is never put in the name cache, so it is compared against its own
            // cached copy.
            var changed = _logicContainerDescriptor != null
                && MD5.Create().ComputeHash(DescriptionItemSerializer.Serialize(_logicContainerDescriptor).ToArray())
                    .SequenceEqual(MD5.Create().ComputeHash(DescriptionItemSerializer.Serialize(container).ToArray())) == false;
            // As with named containers, an unchanged store, or one made before the first load,
            // skips the version check.
            if (changed)
            {
                IncrementStoreVersion(LogicContainerName, logicDescriptor.Version);
            }

            var stored = false;
            try
            {
                var deviceFamily = _deviceDescriptionRepo.LoadMainDeviceFamily();
                var filePath = Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, deviceFamily.BaseDirectory, deviceFamily.LogicFileName);
                _descriptionItemRepository.StoreToFileWithTemplateCreating(container, filePath);
                _logicContainerDescriptor = container;
                stored = true;
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperationException(Properties.Resources.LogicFileNameMissing);
            }
            finally
            {
                if (changed && !stored)
                {
                    _versions[LogicContainerName] = logicDescriptor.Version;
                }
            }
        }

        /// <summary>
        /// This is deferred: each enumeration calls LoadContainerByName for every matching
        /// description of the main family, loading and caching templates as needed.
        /// </summary>
        public IEnumerable<ContainerDescriptor> LoadContainersBySpecification(ISpecification<ContainerDescription> specification)
        {
            return _deviceDescriptionRepo.LoadMainDeviceFamily().ContainerDescriptions
                .Where(specification.IsSatisfied)
                .Select(item => LoadContainerByName(item.Name));
        }

        private bool IsContainerChanged(string containerName, IEnumerable<DescriptionItem> savingContainer)
        {
            if (_containers.TryGetValue(containerName, out var descriptionItems) == false)
            {
                return false;
            }
            // Compares MD5 hashes of the serialized cached and new sections; true means the
            // content differs.
            return MD5.Create().ComputeHash(DescriptionItemSerializer.Serialize(descriptionItems).ToArray())
                .SequenceEqual(MD5.Create().ComputeHash(DescriptionItemSerializer.Serialize(savingContainer).ToArray())) == false;
        }

        private void IncrementStoreVersion(string containerName, uint containerVersion)
        {
            if (_versions.TryGetValue(containerName, out var currentVersion))
            {
                if (containerVersion != currentVersion)
                {
                    // The caller's version differs from the counter, meaning a changed store has
                    // succeeded since the caller loaded.
                    throw new ContainerHasBeenChangedException();
                }

                _versions[containerName] = currentVersion + 1;
            }
            else
            {
                // With no counter yet, the version starts at 0 instead of being incremented.
                _versions[containerName] = 0;
            }
        }

        private uint GetCurrentVersion(string containerName)
        {
            if (_versions.TryGetValue(containerName, out var currentVersion))
            {
                return currentVersion;
            }
            // Registers 0 on the first request, so a later changed store is checked against 0.
            _versions[containerName] = 0;
            return 0;
        }
    }
}

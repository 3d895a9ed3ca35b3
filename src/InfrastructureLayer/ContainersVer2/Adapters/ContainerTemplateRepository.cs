/*
 * Loads container descriptor item lists from template files under the device bin folder and
 * returns ContainerDescriptor objects with Version 0 built from clones of those lists. Named
 * containers are cached in a dictionary, and the logic container is cached in its own field. Each
 * cache is filled on first load and kept until Clear empties both. The sync and async named
 * loaders follow the same steps: check the cache, locate the description through the device
 * repository, read the file, check the name stored in the items, cache the list and return a
 * clone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Containers;
using Owen.ProgrammableRelay.ContainersVer2;

using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters
{
    /// <summary>
    /// Предоставляет доступ к описаниям контейнеров
    /// </summary>
    public sealed class ContainerTemplateRepository : IContainerTemplateRepository
    {
        /// <summary>
        /// Reads description items from a template file path; it is used only when a cache misses.
        /// </summary>
        private readonly IDescriptionItemRepository _descriptionItemRepository;

        /// <summary>
        /// Keyed by the name as passed, using the default case-sensitive comparer, so names that
        /// differ only in case are loaded and stored separately even though the stored-name check
        /// ignores case. An entry is added only after a load passes that check, so a failed load is
        /// retried on the next call.
        /// </summary>
        private readonly Dictionary<string, IList<DescriptionItem>> _containers;

        /// <summary>
        /// Cached logic container items; null means not loaded yet or cleared.
        /// </summary>
        private IList<DescriptionItem> _logicContainerDescriptor;

        public ContainerTemplateRepository(IDescriptionItemRepository descriptionItemRepository)
        {
            _descriptionItemRepository = descriptionItemRepository;
            _containers = new Dictionary<string, IList<DescriptionItem>>();
        }

        public ContainerDescriptor LoadContainerByName(string containerName, IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            if (containerName == null)
            {
                throw new ArgumentNullException(nameof(containerName));
            }

            // The key ignores which device repository is passed, so once a name is cached it is
            // returned whatever repository later calls supply, until Clear.
            if (_containers.TryGetValue(containerName, out var items))
            {
                // Each call builds the descriptor from items.Clone(), not from the cached list
                // itself.
                return new ContainerDescriptor(items.Clone()) { Version = 0 };
            }

            try
            {
                var (system, container) = deviceDescriptionRepository.LoadAllDevicesFamilies()
                    .FindContainerDescriptionByName(containerName);
                items = _descriptionItemRepository.LoadFromTemplateIfExist(Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath,
                    system.BaseDirectory, container.DetailDescriptorFileName)).ToList();
                // Rejects a file whose stored container name differs from the requested one,
                // ignoring case; for example, requesting "ModuleA" from a file that names
                // "modulea" passes.
                if (!string.Equals(items.GetContainerName(), containerName, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new ContainerDescriptionNotFoundException(containerName);
                }
                _containers.Add(containerName, items);
            }
            catch (FileNotFoundException)
            {
                // FileNotFoundException and InvalidOperationException raised during lookup or load
                // are both reported as ContainerDescriptionNotFoundException for the requested
                // name.
                throw new ContainerDescriptionNotFoundException(containerName);
            }
            catch (InvalidOperationException)
            {
                throw new ContainerDescriptionNotFoundException(containerName);
            }
            return new ContainerDescriptor(items.Clone()) {Version = 0};
        }

        public async Task<ContainerDescriptor> LoadContainerByNameAsync(string containerName, IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            if (containerName == null)
            {
                throw new ArgumentNullException(nameof(containerName));
            }

            if (_containers.TryGetValue(containerName, out var items))
            {
                return new ContainerDescriptor(items.Clone()) { Version = 0 };
            }

            try
            {
                var (system, container) = deviceDescriptionRepository.LoadAllDevicesFamilies()
                    .FindContainerDescriptionByName(containerName);
                items = (await _descriptionItemRepository.LoadFromTemplateIfExistAsync(Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath,
                    system.BaseDirectory, container.DetailDescriptorFileName))).ToList();
                if (!string.Equals(items.GetContainerName(), containerName, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new ContainerDescriptionNotFoundException(containerName);
                }
                _containers.Add(containerName, items);
            }
            catch (Exception e) when (e is FileNotFoundException or DirectoryNotFoundException or InvalidOperationException)
            {
                // Unlike the synchronous overload, this one also maps DirectoryNotFoundException
                // to ContainerDescriptionNotFoundException.
                throw new ContainerDescriptionNotFoundException(containerName);
            }
            return new ContainerDescriptor(items.Clone()) { Version = 0 };
        }

        /// <summary>
        /// Загружает описание контейнера логики
        /// </summary>
        public ContainerDescriptor LoadLogicContainer(IDeviceDescriptionRepository deviceDescriptionRepo)
        {
            // The logic container is cached without a key, so it stays the same for any device
            // repository passed until Clear.
            if (_logicContainerDescriptor != null)
            {
                var containerDescriptor = ContainerDescriptor.CreateLogicContainer(_logicContainerDescriptor.Clone());
                containerDescriptor.Version = 0;
                return containerDescriptor;
            }
            try
            {
                var doc = deviceDescriptionRepo.LoadMainDeviceFamily();
                var logicContainerPath = Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, doc.BaseDirectory, doc.LogicFileName);
                _logicContainerDescriptor = _descriptionItemRepository.LoadFromTemplateIfExist(logicContainerPath).ToList();
                var containerDescriptor = ContainerDescriptor.CreateLogicContainer(_logicContainerDescriptor.Clone());
                containerDescriptor.Version = 0;
                return containerDescriptor;
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException from loading the main family or the file is
                // rethrown with the LogicFileNameMissing resource message in place of the original
                // one.
                throw new InvalidOperationException(Properties.Resources.LogicFileNameMissing);
            }
        }

        /// <inheritdoc />
        public void Clear()
        {
            // Dropping both caches makes the next load of any container reread its template file.
            _logicContainerDescriptor = null;
            _containers.Clear();
        }
    }
}

using ProgramRelayFBD.DomainLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Репозиторий модулей расширений
    /// поддерживает только чтение модуля расширения
    /// </summary>
    public sealed class ExtensionModuleRepository : IExtensionModuleRepository
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        /// <summary>
        /// Modules are cached by UniqueId. ToDictionary throws if settings hold two modules with
        /// the same UniqueId.
        /// </summary>
        private readonly Dictionary<Guid, IDeviceModuleModelInfo> _extensionModules;

        /// <summary>
        /// Конструктор репозитория модулей расширений
        /// </summary>
        internal ExtensionModuleRepository(IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _projectSettingsModelRepo = projectSettingsModelRepo;
            // The cache is filled once, when the repository is created.
            _extensionModules = projectSettingsModelRepo.GetDeviceExtensionModels().ToDictionary(item => item.UniqueId);
        }

        /// <summary>
        /// Метод загрузки модуля расширения по заданному guid или создает иключение
        /// </summary>
        /// <param name="extensionModuleUId">guid модуля расширения</param>
        /// <returns>возвращает модуль расширения</returns>
        public IDeviceModuleModelInfo LoadByUniqueId(Guid extensionModuleUId)
        {
            // A cache miss rereads the settings, so modules added after the repository was built
            // can still be found.
            if (_extensionModules.TryGetValue(extensionModuleUId, out var model)) return model;

            model = _projectSettingsModelRepo.GetDeviceExtensionModels().FirstOrDefault(
                        item => item.UniqueId == extensionModuleUId) ??
                    throw new InvalidOperationException();
            // The module found on a miss is added to the cache, so later lookups for the same id
            // skip the settings.
            _extensionModules.Add(extensionModuleUId, model);
            return model;
        }
    }
}

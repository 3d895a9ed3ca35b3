using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Helper;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Factories;
using Owen.ProgrammableRelay.Series200;
using ProgramRelayFBD.Proxies;
using NI = Owen.ProgrammableRelay.Helper;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Базовая фабрика создания генератора преобразования
    /// </summary>
    public abstract class GeneratorBaseFactory
    {
        protected GeneratorBaseFactory () { }

        /// <summary>
        /// Создание нового генератора с заранее известными параметрами: <see cref="Create(DeviceDescription)" />.
        /// </summary>
        /// <param name="deviceDescription">Описание реле</param>
        public Generator CreateGenerator(DeviceDescription deviceDescription)
        {
            // Initialize runs here for every factory, so Create implementations must return a
            // generator that is not yet initialized.
            var generator = Create(deviceDescription);
            generator.Initialize();

            return generator;
        }

        /// <summary>
        /// Создание нового генератора с заранее известными параметрами
        /// </summary>
        /// <param name="deviceDescription">Описание реле</param>
        protected abstract Generator Create(DeviceDescription deviceDescription);
    }

    /// <summary>
    /// Фабрика создания генератора преобразования исходного кода во внутренний формат
    /// для реле программирования <b>"Стандартная библиотека"</b>
    /// </summary>
    internal sealed class GeneratorDefaultFactory : GeneratorBaseFactory
    {
        readonly NI.IGeneratorFacade _generatorFacade;

        public GeneratorDefaultFactory (NI.IGeneratorFacade generatorFacade)
        {
            _generatorFacade = generatorFacade;
        }

        protected override Generator Create (DeviceDescription deviceDescription)
        {
            // The final true is passed to GeneratorDefault as is; its meaning is defined by that
            // constructor.
            return new GeneratorDefault(
                new DefaultGeneratorParametersFactory(deviceDescription),
                _generatorFacade,
                new Owen.ProgrammableRelay.Series200.DetermineVariableStorageByReferences()
                ,true
            );
        }
    }

    internal sealed class GeneratorSeries200Factory : GeneratorBaseFactory
    {
        private readonly MainPresenterFacade _mainPresenterFacade;

        public GeneratorSeries200Factory (MainPresenterFacade mainPresenterFacade)
        {
            // Fails at construction rather than later inside Create, where the facade is first
            // used.
            if (mainPresenterFacade == null)
                throw new ArgumentNullException(nameof(mainPresenterFacade));

            _mainPresenterFacade = mainPresenterFacade;
        }

        protected override Generator Create (DeviceDescription deviceDescription)
        {
            // The order of this list fixes each module's position in the container, so the
            // descriptions below are matched in the same order.
            var deviceModels = _mainPresenterFacade.GetSortedDeviceModuleModels().ToList();
            // Описания моделей модулей для устройства (требуется сортировка, для проставления правильного положения в контейнере).
            List<DeviceModuleDescription> deviceModules = ((Series200System)deviceDescription.DeviceFamily).DeviceModules;

            // Описание устройств модулей, которые должны быть установлены в контейнере.
            var moduleDescriptions = 
                ModuleDescriptionAgent.Instance.GetModuleDescriptions()
                    .Where(description => deviceModules.Any(item => string.Equals(item.HardwareDev, description.Dev, StringComparison.OrdinalIgnoreCase)))
                    .ToList();

            // Для каждой модели в каркасе ищем описание устройства для соответствующего аппаратного модуля.
            return new GeneratorSeries200(new ContainerSystemGeneratorComponentsFactory(deviceDescription, null), 
                _mainPresenterFacade, 
                deviceModels.Select(
                    model =>
                        moduleDescriptions.FirstOrDefault(
                            item => string.Equals(item.Dev, model.HardwareDev, StringComparison.OrdinalIgnoreCase)))
                    .ToList(),
                new ManagerRam(deviceDescription));
        }
    }
}

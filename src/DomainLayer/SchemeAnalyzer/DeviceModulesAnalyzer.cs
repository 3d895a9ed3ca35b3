/*
 * Checks that the build facade exposes both the device module collection and the Series 200 build
 * interface, then passes it to each module's structure for analysis.
 */
using System;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay.Interfaces;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    /// <summary>
    ///     Анализатор для системы сборки модулей устройства.
    /// </summary>
    sealed class DeviceModulesAnalyzer : BaseAnalyzer
    {
        #region Methods

        /// <summary>
        ///     Выполняет анализ.
        /// </summary>
        /// <param name="buildingFacade">Система сборки.</param>
        /// <exception cref="System.InvalidOperationException">
        ///     Не действительна операция.
        /// </exception>
        internal override void Analyze(IBuilderFacade buildingFacade)
        {
            var deviceModulesHolder = buildingFacade as IDeviceModuleCollection;
            // A null facade also fails this check and throws, since "is" is false for null.
            if (!(buildingFacade is IDeviceModuleCollection))
                throw new InvalidOperationException();
            // Both interfaces must be on the same object, so each module's structure analyzes
            // against the facade that supplied it.
            var series200BuilderFacade = buildingFacade as ISeries200BuilderFacade;
            if (series200BuilderFacade == null)
                throw new InvalidOperationException();
            foreach (var deviceModule in deviceModulesHolder.GetDeviceModules())
            {
                // An exception from one module stops the loop, leaving the later modules
                // unanalyzed.
                deviceModule.Structure.Analyze(series200BuilderFacade);
            }
        }

        #endregion
    }
}

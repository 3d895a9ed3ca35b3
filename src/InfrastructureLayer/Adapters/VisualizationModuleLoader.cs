using System;
using System.IO;
using System.Reflection;
using CommandProcessor;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Loads the module of screens (visualization) from its assembly beside the program and hands it the program as its
    /// host (<see cref="VisualizationHostAdapter"/>) and the docking panels of the main window.
    /// </summary>
    internal sealed class VisualizationModuleLoader : IVisualizationModuleLoader
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IMainFrameFacade _mainFrameFacade;
        private readonly ISimulationVariableRepository _simulationVariableRepository;
        private readonly IToolbarCommandCollection _toolbarCommandCollection;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
        private readonly IDeviceTargetRepository _deviceTargetRepository;

        public VisualizationModuleLoader(IEventAggregator eventAggregator, IMainFrameFacade mainFrameFacade,
            ISimulationVariableRepository simulationVariableRepository, IToolbarCommandCollection toolbarCommandCollection,
            IProjectSettingsModelRepository projectSettingsModelRepository, IDeviceTargetRepository deviceTargetRepository)
        {
            _eventAggregator = eventAggregator;
            _mainFrameFacade = mainFrameFacade;
            _simulationVariableRepository = simulationVariableRepository;
            _toolbarCommandCollection = toolbarCommandCollection;
            _projectSettingsModelRepository = projectSettingsModelRepository;
            _deviceTargetRepository = deviceTargetRepository;
        }

        /// <summary>Creates the module class <paramref name="nameClass"/> of the assembly <paramref name="fileName"/>.</summary>
        /// <exception cref="FileNotFoundException">The assembly is not beside the program.</exception>
        public IModuleVisualization LoadVisualizationModule(string fileName, string nameClass, FormPresenter mainPresenter)
        {
            var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName));
            var moduleType = assembly.GetType(nameClass, true, true);
            var host = new VisualizationHostAdapter(mainPresenter, _eventAggregator, _simulationVariableRepository,
                _toolbarCommandCollection, _projectSettingsModelRepository, _deviceTargetRepository);
            return (IModuleVisualization)Activator.CreateInstance(moduleType, host, _mainFrameFacade);
        }
    }
}

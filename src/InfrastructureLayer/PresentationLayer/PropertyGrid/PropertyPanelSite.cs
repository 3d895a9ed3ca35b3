using System;
using System.ComponentModel;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.PropertyGrid
{
    /// <summary>
    /// Представляет сайт компонента для панели свойств.
    /// </summary>
    public sealed class PropertyPanelSite : ISite
    {
        /// <summary>
        /// Only this repository is offered as a service; every other type returns null.
        /// </summary>
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        public IContainer Container { get; } = new Container();
    
        /// <summary>
        /// Создает новый объект сайта и задает объект, который используется для связывания.
        /// </summary>
        /// <param name="projectSettingsModelRepo">Хранилище настроек проекта.</param>
        public PropertyPanelSite(IProjectSettingsModelRepository projectSettingsModelRepo)
        {
            _projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
        }
        #region ISite
    public object GetService(Type serviceType)
    {
            if (serviceType == typeof(IProjectSettingsModelRepository))
                return _projectSettingsModelRepo;
            
            return null;
    }

    public IComponent Component { get; }
    public bool DesignMode { get; }
    public string Name { get; set; }
    #endregion
    }
}

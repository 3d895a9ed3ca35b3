using System;
using System.Drawing;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.DeviceSettings
{
  /// <summary>
  /// Модуль интерфейсов устройства с контейнерами.
  /// </summary>
  /// <remarks>
  /// A device with containers describes no RS-485 interfaces in its family (only the default and
  /// Series 200 families list them); its network exchange is set up in the Modbus master container.
  /// So this module neither adds nor removes interfaces, and a new project gets none by default.
  /// </remarks>
  public sealed class InterfacesModule : IInterfaceModule
  {
    /// <summary>
    /// Конструктор класса
    /// </summary>
    /// <param name="presenter">Презентер главного окна, устройство которого обслуживает модуль</param>
    public InterfacesModule(FormPresenter presenter)
    {
    }

    /// <inheritdoc />
    public bool CanAdd => false;

    /// <inheritdoc />
    public bool CanRemove => false;

    /// <inheritdoc />
    public void CreateDefaultInterface()
    {
    }

    /// <inheritdoc />
    public void Initialize(IModuleHost host)
    {
    }

    /// <inheritdoc />
    public string GetTypeName() => Resources.Interfaces;

    /// <inheritdoc />
    public Image GetIcon() => null;

    /// <summary>
    /// The module adds no interface (<see cref="CanAdd"/> is false), so it makes no model.
    /// </summary>
    public IModelInfo CreateModel(DeviceInfo deviceInfo) => throw new NotSupportedException();

    /// <summary>
    /// The module adds no interface (<see cref="CanAdd"/> is false), so it makes no node.
    /// </summary>
    public INodeContainer CreateNodeContainer(IModelInfo model) => throw new NotSupportedException();
  }
}

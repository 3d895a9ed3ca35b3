using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;
/// <summary>
/// Интерфейс сервиса для удаления модулей расширений в проекте.
/// </summary>
public interface IRemoveDeviceExtensionService
{
    /// <summary>
    /// Удалить из дерева.
    /// </summary>
    /// <param name="node">Узел, который нужно удалить.</param>
    /// <param name="deviceExtensionsModelsDictionary">Список всех загруженных устройств расширения.</param>
    void RemoveFromTree(NTreeNode node, IDictionary<INodeContainer, IDeviceModuleModelInfo> deviceExtensionsModelsDictionary);

    /// <summary>
    /// Удалить из проекта.
    /// </summary>
    /// <param name="moduleInfo">Модуль расширения.</param>
    /// <param name="projectDocument">Проект.</param>
    bool RemoveFromProject(IDeviceModuleModelInfo moduleInfo, DrawingDocument projectDocument);
}

using System;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System.Collections.Generic;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.ValueObjects;

// ReSharper disable once CheckNamespace
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

internal class UpdateLinkNodesService : IUpdateLinkNodesService
{
    private readonly IContainerChangeModelRepository _containerChangeModelsRepository;
    private readonly IFindNodeIndexService _findNodeIndexService;
    private readonly IFindNodeValueService _findNodeValueService;
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
    
    public UpdateLinkNodesService(IContainerChangeModelRepository containerChangeModelsRepository, 
        IFindNodeIndexService findNodeIndexService, 
        IFindNodeValueService findNodeValueService, 
        IDeviceDescriptionRepository deviceDescriptionRepository)
    {
        _containerChangeModelsRepository = containerChangeModelsRepository;
        _findNodeIndexService = findNodeIndexService;
        _findNodeValueService = findNodeValueService;
        _deviceDescriptionRepository = deviceDescriptionRepository;
    }

    /// <summary>
    ///     Обновляет переданные ноды для линкера, учитывая более обновленные данные модели контейнера.
    ///     ВАЖНО: Делаю поиск узлов в конкретной модели, поскольку при разных моделях у одного и того же узла может
    ///     меняться индекс узла и дефолтное значение. Кроме того, поиск производится в пределах одного контейнера, что
    ///     также требует обращения непосредственно к конкретной модели от которой необходимо иметь контейнер.
    /// </summary>
    public void Update(IEnumerable<Owen.DeviceContainersVer2.DescriptionItem> linkDescriptionItems, IContainerRepository containerRepository)
    {
        var changes = linkDescriptionItems.ToList();
        // The link description must hold exactly one LINKS node; a missing node throws here, and
        // more than one makes SingleOrDefault throw.
        var links = changes.GetNodes("LINKS").SingleOrDefault() ?? throw new InvalidOperationException();
        
        foreach (var linkerChange in _containerChangeModelsRepository.LoadLinkerChangesFromAllDevices())
        {
            // Only deleted linker changes are handled; any other action stops the update with
            // NotSupportedException, and changes already applied are kept.
            if (linkerChange.Action is LinkerChangeAction.Remove)
            {
                // Only handle deleted scenario
                var container = containerRepository.LoadContainerByName(linkerChange.ParameterLocation.ContainerName);
                // The index and value nodes are looked up in the given container because they can
                // differ between models of the same node.
                var indexNode = _findNodeIndexService.FindByParameterId(linkerChange.ParameterLocation.ParameterId.ToString(), container);
                var valueNode = _findNodeValueService.FindByNodeIndex(indexNode, container);
                // The CONTAINERS node maps the container name to the variable name used in the
                // link point.
                var containers = new ContainersSection(changes.GetNodes("CONTAINERS").SingleOrDefault());
                var name = containers.GetVariableNameByContainerName(linkerChange.ParameterLocation.ContainerName);
                var link = LinkPoint.AsContainerNodeWithValueAndIndex(name, indexNode, valueNode);

                // Upodate tree and links element
                links.RemoveModifierFromLinker(linkerChange.Modifier.Modifier, link);
                continue;
            }

            throw new NotSupportedException();
        }
    }
}

/*
 * Records which parameter property values of a named container differ from its template, as
 * container change sets for one device instance. AnalyzeByContainerParameterValue reads the
 * template's value for one property and merges the new value into the stored changes for that
 * container. It then swaps that container's entry in the device's full model list and passes the
 * list to the save service. Both public methods funnel into GetContainerDifferences, which is a
 * deferred iterator. Its side effects, running the no-changes command or removing the rolling-back
 * model, happen only when its result is enumerated.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Services;
using Owen.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    internal class AnalyzeContainerChangesService : IAnalyzeContainerChangesService
    {
        private readonly IContainerChangeModelRepository _containerChangeModelsRepository;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
        private readonly IFindParameterDescriptorService _findParameterDescriptorService;

        public AnalyzeContainerChangesService(
            IContainerChangeModelRepository containerChangeModelsRepository,
            IContainerTemplateRepository containerTemplateRepository,
            IDeviceDescriptionRepository deviceDescriptionRepository,
            IFindParameterDescriptorService findParameterDescriptorService)
        {
            _containerChangeModelsRepository = containerChangeModelsRepository ?? throw new ArgumentNullException(nameof(containerChangeModelsRepository));
            _containerTemplateRepository = containerTemplateRepository;
            _deviceDescriptionRepository = deviceDescriptionRepository;
            _findParameterDescriptorService = findParameterDescriptorService;
        }

        public IEnumerable<Owen.ExternalInterfaces.IModelInfo> AnalyzeByContainerDifferences(
            IEnumerable<DescriptionNodeValue> differences, string containerName,
            IWhenNoContainerChangesCommand command, Guid deviceInstanceUId)
        {
            // The input is materialized once so GetContainerDifferences can test its Count.
            // Because the result is lazy, the command or the rolling-back removal runs only when
            // the caller enumerates it.
            return GetContainerDifferences(differences.ToList(), command, deviceInstanceUId, containerName);
        }

        public void AnalyzeByContainerParameterValue(string newValue, int parameterId, string containerName,
            string propertyName, IWhenNoContainerChangesCommand command, Guid deviceInstanceUId, ISaveContainerStoreModelsService saveContainerStoreModelsService)
        {
            // The template descriptor supplies the value each property has before any change, used
            // below to decide whether the new value is a difference at all.
            var containerDescriptor = _containerTemplateRepository.LoadContainerByName(containerName, _deviceDescriptionRepository);
            // The parameter id is looked up as a string across the descriptor's sections with no
            // language given, and propValue is the template's value of the requested property.
            string propValue = _findParameterDescriptorService.FindByParameterId(
                parameterId.ToString(), containerDescriptor.GetDescriptorsSections(), (IGetCurrentLanguage)null).DescriptorNode.GetPropertyValue(propertyName);

            var model = _containerChangeModelsRepository.LoadByContainerName(containerName, deviceInstanceUId);
            var newNodeValue = new DescriptionNodeValue(parameterId, propertyName, newValue);
            // Starts from the stored differences with any earlier entry for this same parameter
            // and property dropped, so at most one entry per parameter and property survives. If
            // nothing is stored for the container, this starts empty.
            var list = GetContainerNodesExcept(newNodeValue, model).ToList();
            // A value equal to the template (ordinal compare) is not a change. If the template
            // holds "0" and newValue is "0", the property is simply left out, and if the list ends
            // up empty the no-changes command runs.
            if (!String.Equals(propValue, newValue, StringComparison.Ordinal))
            {
                list.Add(newNodeValue);
            }

            // Still lazy here; it is enumerated by AddRange below, before Save is called.
            var differences = GetContainerDifferences(list, command, deviceInstanceUId, containerName);
            var containersModels = _containerChangeModelsRepository.LoadAllByDeviceInstanceId(deviceInstanceUId).ToList();
            // SingleOrDefault throws if two stored models share this container name.
            var currentContainerModel = containersModels.SingleOrDefault(item => String.Equals(item.ContainerName, containerName, StringComparison.Ordinal));
            if (currentContainerModel != null)
            {
                // The old model for this container is removed and replaced by the new difference
                // set, if any. When there are no differences the container drops out of the saved
                // list entirely.
                containersModels.Remove(currentContainerModel);
            }
            containersModels.AddRange(differences);
            saveContainerStoreModelsService.Save(containersModels, deviceInstanceUId);
        }

        private IEnumerable<ContainerChanges> GetContainerDifferences(
            IReadOnlyCollection<DescriptionNodeValue> differences, IWhenNoContainerChangesCommand command, Guid deviceInstanceUId, string containerName)
        {
            // No differences: the command handles the container and nothing is yielded.
            if (differences.Count == 0)
            {
                command.Execute(deviceInstanceUId, containerName);
                yield break;
            }

            // The rolling-back model for this container is cleared before the new change set is
            // yielded.
            _containerChangeModelsRepository.RemoveRollingBackContainerModel(deviceInstanceUId, containerName);
            yield return new ContainerChanges(containerName, differences);
        }

        /// <summary>
        /// Returns the model's stored nodes minus the one matching the new node's parameter id and
        /// property name (ordinal). A null model gives an empty list, and SingleOrDefault throws if
        /// more than one node matches.
        /// </summary>
        private static IEnumerable<DescriptionNodeValue> GetContainerNodesExcept(DescriptionNodeValue newNodeValue, IContainerModel containerModel)
        {
            if (containerModel == null)
            {
                return new List<DescriptionNodeValue>();
            }
            var containerNodes = containerModel.GetValues().ToList();
            var currentModel = containerNodes.SingleOrDefault(item =>
                item.ParameterId == newNodeValue.ParameterId && String.Equals(newNodeValue.PropertyName, item.PropertyName, StringComparison.Ordinal));
            containerNodes.Remove(currentModel);
            return containerNodes;
        }
    }
}

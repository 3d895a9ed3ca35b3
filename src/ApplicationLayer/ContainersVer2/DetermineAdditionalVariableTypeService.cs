/*
 * Determines the variable type behind a reference to a container parameter. The container template
 * is loaded by the parameter's container name, and its descriptor sections are searched for the
 * parameter's unique id. The matching property section supplies type and size strings, which
 * ParameterTypeConverter turns into a VariableType.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using Owen.ProgrammableRelay;
using System;
using IDeviceDescriptionRepository = ProgramRelayFBD.DomainLayer.ContainersVer2.IDeviceDescriptionRepository;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Сервис для определения типа переменной дополнительных ссылок.
    /// </summary>
    public sealed class DetermineAdditionalVariableTypeService : IDetermineAdditionalVariableTypeService
    {
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly Owen.DeviceContainersVer2.IFindParameterDescriptorService _findParameterDescriptorService;
        private readonly IFindParameterPropertyService _findParameterPropertyService;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

        internal DetermineAdditionalVariableTypeService(
            IContainerTemplateRepository containerTemplateRepository,
            Owen.DeviceContainersVer2.IFindParameterDescriptorService findParameterDescriptorService,
            IFindParameterPropertyService findParameterPropertyService,
            IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            _containerTemplateRepository = containerTemplateRepository;
            _findParameterDescriptorService = findParameterDescriptorService;
            _findParameterPropertyService = findParameterPropertyService;
            _deviceDescriptionRepository = deviceDescriptionRepository;
        }

        /// <summary>
        /// Получить тип переменной по ссылке из контейнера.
        /// </summary>
        public VariableType GetByReferenceFromContainer(VariableReferenceFromContainer reference)
        {
            // Type and size stay strings until the converter combines them.
            var (parameterType, parameterTypeSize) = GetTypeInfoByReferenceFromContainer(reference);

            return ParameterTypeConverter.ConvertToVariableType(parameterType, parameterTypeSize);
        }

        private (string parameterType, string parameterTypeSize) GetTypeInfoByReferenceFromContainer(VariableReferenceFromContainer reference)
        {
            var id = reference.Parameter.ParameterUniqueId;
            // The template is loaded by container name on every call; nothing is cached between
            // calls.
            var deviceContainer = _containerTemplateRepository.LoadContainerByName(reference.Parameter.ContainerName, _deviceDescriptionRepository);

            // The id is matched in string form; with no matching descriptor an
            // InvalidOperationException is thrown without a message, unlike the property lookup
            // below, whose message includes the id.
            var descriptorByParameterId = _findParameterDescriptorService.FindByParameterId(id.ToString(), deviceContainer.GetDescriptorsSections())
                                          ?? throw new InvalidOperationException();

            // The property lookup receives both the found descriptor and the whole container.
            var propertyByParameterId = _findParameterPropertyService.FindByDescriptorSection(descriptorByParameterId, deviceContainer)
                                        ?? throw new InvalidOperationException(
                                            string.Format(Properties.Resources.PropertySectionNotFoundByParameterId, id));

            return (propertyByParameterId.GetParameterType(), propertyByParameterId.GetParameterTypeSize());
        }
    }
}

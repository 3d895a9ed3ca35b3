/*
 * Appends nodes that describe variables to the single Modbus master container and stores the
 * container once all of them are added. For each node it reuses a property with the same
 * direction, type name and size, or creates one. It then builds a parameter from the node and the
 * property, hides it, and adds its node to the NODE_KAT catalog and its descriptor to the
 * descriptor section. An empty input or a missing container ends the call without changes, and a
 * malformed container throws before anything is modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Factories;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

/// <summary>
/// Сервис для добавления переменных в контейнер Modbus-Мастер
/// </summary>
internal sealed class BuildMasterModbusContainerService
{
    private readonly IContainerRepository _containerRepository;
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

    #region Сервисы

    private readonly ParameterDescriptorFactory _parameterDescriptorFactory;
    private readonly FindParameterPropertyService _findPropertyService;

    #endregion

    #region Конструктор

    internal BuildMasterModbusContainerService(IContainerRepository containerRepository,
                                               FindParameterPropertyService findPropertyService,
                                               ParameterDescriptorFactory parameterDescriptorFactory,
                                               IDeviceDescriptionRepository deviceDescriptionRepository)
    {
        _containerRepository = containerRepository ?? throw new ArgumentNullException(nameof(containerRepository));

        _findPropertyService = findPropertyService;
        _parameterDescriptorFactory = parameterDescriptorFactory;
        _deviceDescriptionRepository = deviceDescriptionRepository;
    }

    #endregion

    /// <summary>
    /// Метод добавляет переменные в контейнер Мастер Modbus
    /// </summary>
    /// <param name="variableNodes"> Коллекция переменных </param>
    public void Build(IEnumerable<NodeThatDescribeVariable> variableNodes)
    {
        #region Преобразовываем коллекцию переменных в список

        // The sequence is materialized once so it is enumerated a single time; the input order is
        // kept for the loop below.
        var sortedVariables = variableNodes.ToList();

        if(sortedVariables.Count == 0)
        {
            return;
        }

        #endregion

        #region Пытаемся загрузить контейнер Мастер Modbus

        // SingleOrDefault throws if more than one container matches the master specification.
        var container = _containerRepository.LoadContainersBySpecification(MasterModbusContainerSpecification.Instance)
                                            .SingleOrDefault();

        if(Equals(container, default))
        {
            return;
        }

        #endregion

        #region Извлекаем секцию NODE_KAT

        var catalog = container.GetNodeCatalogs().SingleOrDefault();

        var variableNodesSections = catalog?.Children.GetNodes("NODE_KAT").ToList();

        // Null only when there is no node catalog; a catalog without NODE_KAT gives an empty list,
        // which the count check below rejects.
        if(variableNodesSections is null)
        {
            throw new CompilerException();
        }

        if(variableNodesSections.Count != 1)
        {
            throw new CompilerException(Resources.MasterModbusContainerContainsNestedCatalogsNotEqualsOne);
        }

        var propertyNodes = container.GetPropertiesSections().SingleOrDefault()?.Children;

        if(propertyNodes is null)
        {
            throw new InvalidOperationException();
        }

        var properties = propertyNodes;

        var variableNodesList = variableNodesSections[0].Children;

        #endregion

        #region Извлекаем секцию DESCRIPTOR

        var descriptorSections = container.GetDescriptorsSections().SingleOrDefault()?.Children;

        if(descriptorSections is null)
        {
            throw new InvalidOperationException();
        }

        var descriptorNodes = descriptorSections;
        #endregion

        foreach(var node in sortedVariables)
        {
            #region Генератор свойства

            var type = ParameterType.FromVariableType(node.VariableType);

            // Properties are shared between parameters, so a matching existing property is reused,
            // including one created earlier in this same loop.
            var propertyNode = _findPropertyService.FindBy(node.IsInput, type.TypeName, type.Size, properties);

            if(propertyNode is null)
            {
                // A new property takes the name of the first node that needs it, with the "PR_"
                // prefix, and goes into the section so later nodes of the same kind find it.
                propertyNode = PropertyNodeFactory.Create($"{"PR_"}{node.NodeValue}",
                                                          node.IsInput, type.TypeName, type.Size);

                properties.Add(propertyNode);
            }

            #endregion

            #region Генератор параметров

            var parameter = _parameterDescriptorFactory.CreateByNodeThatDescribeVariable(node, propertyNode);

            parameter.SetCustomAttribute(CustomAttributes.Invisible);

            // Each parameter adds two entries: its node to the NODE_KAT catalog and its descriptor
            // to the descriptor section.
            variableNodesList.Add(parameter.Node);

            descriptorNodes.Add(parameter.DescriptorNode);

            #endregion
        }

        // The container is stored once, after the loop, so nothing is stored if creating any
        // parameter throws.
        _containerRepository.StoreContainer(container);
    }
}

/*
 * Holds the full description of one dynamic parameter property in a single immutable object,
 * filled once through the constructor. It carries the parameter model, display and catalog names,
 * converters, a command, the owning container and device instance, value bounds and an
 * input/output description. Every property is get-only, so a change means building a new instance.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;
using System;
using System.ComponentModel;
using Owen.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public class DynamicPropertyData
{
    public IParameterModel ParameterModel { get; }

    public string DisplayName { get; }

    public string CatalogName { get; }

    public string Description { get; }

    public bool IsReadOnly { get; }

    public TypeConverter DisplayTypeConverter { get; }

    public TypeConverter ValueTypeConverter { get; }

    public IWhenNoContainerChangesCommand Command { get; }

    public string ContainerName { get; }

    public ParameterType ParameterType { get; }

    /// <summary>
    /// This is typed as object so bounds of any parameter type fit. Nothing here checks that the
    /// two bounds are comparable or that MinValue does not exceed MaxValue.
    /// </summary>
    public object MinValue { get; }

    public object MaxValue { get; }

    public Guid DeviceInstanceUId { get; }

    public InputOutputDescription InputOutputDescription { get; }

    /// <summary>
    /// Every argument is stored as given, with no null checks or validation, so callers must supply
    /// consistent values. For example, a null converter or command is kept and only fails where it
    /// is later used.
    /// </summary>
    public DynamicPropertyData(
        IParameterModel parameterModel,
        string displayName,
        string catalogName,
        string description,
        bool isReadOnly,
        TypeConverter displayTypeConverter,
        TypeConverter valueTypeConverter,
        IWhenNoContainerChangesCommand command,
        string containerName,
        ParameterType parameterType,
        object minValue,
        object maxValue,
        Guid deviceInstanceUId,
        InputOutputDescription inputOutputDescription)
    {
        ParameterModel = parameterModel;
        DisplayName = displayName;
        CatalogName = catalogName;
        Description = description;
        IsReadOnly = isReadOnly;
        DisplayTypeConverter = displayTypeConverter;
        ValueTypeConverter = valueTypeConverter;
        Command = command;
        ContainerName = containerName;
        ParameterType = parameterType;
        MinValue = minValue;
        MaxValue = maxValue;
        DeviceInstanceUId = deviceInstanceUId;
        InputOutputDescription = inputOutputDescription;
    }
}

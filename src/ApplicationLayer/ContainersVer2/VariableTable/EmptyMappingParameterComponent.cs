/*
 * Does nothing for every mapping-parameter call: each method ignores its arguments and the void
 * methods are empty. ChangeMappingType returns MappingTypeEnum.None and ChangePath returns an
 * empty string. The constructor is private, so the only instance is the shared one exposed by
 * Instance.
 */
using System;
using System.Collections.Generic;
using Owen.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

/// <summary> Пустой компонент настройки параметров свойств в таблице связываний </summary>
public sealed class EmptyMappingParameterComponent : IMappingParameterComponent
{
    public static IMappingParameterComponent Instance { get; } = new EmptyMappingParameterComponent();

    private EmptyMappingParameterComponent()
    {
    }

    public void ShowPropertiesByVariableUId(Guid variableUId)
    {
    }

    public void ChangeName(string name, Guid variableUId)
    {
    }

    public void ChangeMinimum(string minimum, Guid variableUId, IVariableTypeFormatter formatter)
    {
    }

    public void ChangeMaximum(string maximum, Guid variableUId, IVariableTypeFormatter formatter)
    {
    }

    public void ChangeVisible(Visibility visibility, Guid variableUId)
    {
    }

    public void ChangeEditableByNetwork(Editable editable, Guid variableUId)
    {
    }

    public void ChangeArchivable(bool archivable, Guid variableUId)
    {
    }

    /// <summary>
    /// Always returns None and never touches refreshViewModel or enumValues.
    /// </summary>
    public MappingTypeEnum ChangeMappingType(MappingTypeEnum mappingType, Guid variableUId,
        List<(ushort value, string enumValue)> enumValues, IVariableTypeFormatter formatter,
        IRefreshMappingParameterViewModel refreshViewModel)
    {
        return MappingTypeEnum.None;
    }

    /// <summary>
    /// Always returns an empty string, whatever path is passed in.
    /// </summary>
    public string ChangePath(string path, Guid variableUId)
    {
        return string.Empty;
    }

    public void ChangeEnumValues(IEnumerable<(ushort value, string enumValue)> enumValues, Guid variableGuid,
        IVariableTypeFormatter formatter, IRefreshMappingParameterViewModel refreshViewModel)
    {
    }
}

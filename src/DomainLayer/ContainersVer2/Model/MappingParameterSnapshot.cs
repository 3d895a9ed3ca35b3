/*
 * Serializable record holding a MappingParameter's stored state plus the id of its owning
 * variable. Properties are init-only, so changes are made with `with` copies. Record equality
 * compares each property, but the EnumValues list is compared by reference.
 */
using System;
using System.Collections.Generic;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    [Serializable]
    public sealed record MappingParameterSnapshot
    {
        public Guid EntityUniqueId { get; init; }

        public string Name { get; init; }

        public object MinValue { get; init; }

        public object MaxValue { get; init; }

        public bool IsVisible { get; init; }

        public bool IsEditable { get; init; }

        public bool IsArchivable { get; init; }

        public MappingTypeEnum MappingType { get; init; }

        public VariableType VariableType { get; init; }

        public Guid VariableInfoUniqueId { get; init; }

        public string Path { get; init; }

        public List<string> EnumValues { get; init; }
    }
}

using System;
using System.Collections.Generic;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.ProjectBuilding
{
    /// <summary>
    /// Sent when the project has been compiled for an add-on: its variables by kind and where each
    /// variable stands in the compiled program. The remote device names line up with their variable
    /// arrays, and the variable identifiers with their locations.
    /// </summary>
    public sealed class ProjectVariablesBuildCompletedEvent : Event
    {
        public IEnumerable<VariableData> StandardVariables { get; }

        public IEnumerable<VariableData> NetworkVariables { get; }

        public IEnumerable<string> RemoteDeviceNames { get; }

        public IEnumerable<VariableData[]> RemoteVariables { get; }

        public IEnumerable<Guid> VariableUniqueIds { get; }

        public IEnumerable<int> VariableLocations { get; }

        public ProjectVariablesBuildCompletedEvent(IEnumerable<VariableData> standardVariables, IEnumerable<VariableData> networkVariables,
            IEnumerable<string> remoteDeviceNames, IEnumerable<VariableData[]> remoteVariables, IEnumerable<Guid> variableUniqueIds,
            IEnumerable<int> variableLocations)
        {
            StandardVariables = standardVariables;
            NetworkVariables = networkVariables;
            RemoteDeviceNames = remoteDeviceNames;
            RemoteVariables = remoteVariables;
            VariableUniqueIds = variableUniqueIds;
            VariableLocations = variableLocations;
        }
    }
}

/*
 * Keeps an in-memory map from variable locations to the nodes that describe them. Infos are
 * resolved to real variables through the program given at construction. AddNode fills the map. The
 * remote-variable and command lookups turn an info into a location before looking it up. Lookups
 * by an explicit location accept only slave-mode variable locations.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.Helper;
using Owen.ProgrammableRelay;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master
{
    sealed class MasterContainerNodeRepository : IMasterContainerNodeRepository
    {
        private readonly Dictionary<VariableLocation, NodeThatDescribeVariable> _variableNodes;
        private readonly ProgramCode _program;

        public MasterContainerNodeRepository(ProgramCode program)
        {
            _variableNodes = new Dictionary<VariableLocation, NodeThatDescribeVariable>();
            _program = program;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when a node is already registered for the same
        /// location, so each location maps to at most one node.
        /// </summary>
        public void AddNode(NodeThatDescribeVariable node, VariableLocation variableLocation)
            => _variableNodes.Add(variableLocation, node);

        public NodeThatDescribeVariable? GetByRemoteVariable(RemoteNetworkVariableInfo variableInfo)
        {
            // The resolved variable goes straight to VariableLocation.FromVariable; the result is
            // null when no node was added for that location.
            var key = VariableLocation.FromVariable(variableInfo.GetRealVariable(_program)!);
            return _variableNodes.TryGetValue(key, out var value) ? value : null;
        }

        public NodeThatDescribeVariable? GetByVariableAsCommand(BaseVariableInfo variableInfo)
        {
            // An unresolvable variable throws InvalidOperationException instead of returning null,
            // so a missing variable is told apart from a missing node.
            var key = VariableLocation.FromVariable(variableInfo.GetRealVariable(_program) ??
                                                    throw new InvalidOperationException());
            return _variableNodes.TryGetValue(key, out var value) ? value : null;
        }

        public NodeThatDescribeVariable? GetByVariableLocation(VariableLocation variableLocation)
        {
            ValidateVariableLocation(variableLocation);
            return _variableNodes.TryGetValue(variableLocation, out var value) ? value : null;
        }

        public bool ContainsByVariableLocation(VariableLocation variableLocation)
        {
            ValidateVariableLocation(variableLocation);
            return _variableNodes.ContainsKey(variableLocation);
        }

        /// <summary>
        /// Returns the dictionary's live Values view; calling AddNode while a caller is enumerating
        /// it makes the enumeration throw.
        /// </summary>
        public IEnumerable<NodeThatDescribeVariable> GetAll() => _variableNodes.Values;
        
        /// <summary>
        /// Throws ArgumentException for any storage other than SlaveModeVariables, so both
        /// location-based lookups reject such locations instead of returning null or false.
        /// </summary>
        private static void ValidateVariableLocation(VariableLocation variableLocation)
        {
            if (variableLocation.Storage is not StorageType.SlaveModeVariables)
                throw new ArgumentException(nameof(variableLocation));
        }
    }
}

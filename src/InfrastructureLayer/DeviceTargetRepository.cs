/*
 * Keeps device targets in a dictionary keyed by their dev parameter value, lower-cased so that
 * lookups ignore case; the target with the value "macro" is singled out by two of the queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class DeviceTargetRepository : IDeviceTargetRepository
    {
        private readonly Dictionary<string, IDeviceTarget> _deviceTargets
            = new Dictionary<string, IDeviceTarget>();

        /// <inheritdoc />
        public void AddTarget(IDeviceTarget target)
        {
            // Keys are stored lower-cased, matching the lower-cased key used by lookups.
            // A duplicate value throws ArgumentException.
            _deviceTargets.Add(target.GetDevParameterValue().ToLowerInvariant(), target);
        }

        /// <inheritdoc />
        public IDeviceTarget GetMacroTarget()
        {
            return GetByDevValue("macro");
        }

        /// <inheritdoc />
        public IDeviceTarget GetByDevValue(string devParameterValue)
        {
            // Returns null when no target has the value.
            return _deviceTargets.TryGetValue(devParameterValue.ToLowerInvariant(), out var target)
                ? target
                : null;
        }

        /// <inheritdoc />
        public IEnumerable<IDeviceTarget> GetAllButMacro()
        {
            // Unlike the keyed lookups, this comparison is case-sensitive, so only a value of
            // exactly "macro" is left out.
            return _deviceTargets.Values
                .Where(item => !string.Equals(item.GetDevParameterValue(), "macro", StringComparison.Ordinal));
        }

        /// <inheritdoc />
        public IEnumerable<IDeviceTarget> GetByGroupName(string groupName)
        {
            // Group names match ignoring case, and a null groupName matches targets whose
            // GroupName is null.
            return _deviceTargets.Values
                .Where(item => string.Equals(groupName, item.GroupName, StringComparison.OrdinalIgnoreCase));
        }
    }
}

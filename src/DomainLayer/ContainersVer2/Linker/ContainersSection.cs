/*
 * Maps container names to variable names through a description node tagged "CONTAINERS", in which
 * variable names are the property names and container names are the values they hold. A lookup
 * searches the node by value, with any '$' in the container name escaped first. It returns at most
 * one name and treats two or more matches as an error. Writing a link stores the container name
 * under the property named by the variable name.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Owen.DeviceContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
    public sealed class ContainersSection
    {
        private readonly DescriptionItem _containersNode;

        /// <summary>
        /// Requires a non-null node whose Tag is exactly "CONTAINERS", compared case-sensitively by
        /// ordinal; any other node is rejected.
        /// </summary>
        public ContainersSection(DescriptionItem containersNode)
        {
            _containersNode = containersNode ?? throw new ArgumentNullException(nameof(containersNode));
            if(!string.Equals(containersNode.Tag, "CONTAINERS", StringComparison.Ordinal)) throw new ArgumentException();
        }

        public string GetVariableNameByContainerName(string containerName)
        {
            // Each '$' becomes "\$" before the search, so "Pump$1" is looked up as "Pump\$1". The
            // escaped form is also what appears in the error message.
            var containerNameCheckAmp = containerName.Contains('$'.ToString())
                ? containerName.Replace('$'.ToString(), "\\$")
                : containerName;
            
            // Materialised once so that the count check and FirstOrDefault read the same result.
            var variableNames = _containersNode.GetPropertyNamesByValue(containerNameCheckAmp).ToList();
            // Zero matches fall through to FirstOrDefault and return null, which callers read as
            // "no variable linked yet".
            if (variableNames.Count > 1)
                throw new InvalidOperationException(
                    string.Format(Resources.DefineMoreOneVariablesForContainer, containerNameCheckAmp));
            return variableNames.FirstOrDefault();
        }

        /// <summary>
        /// Writes the container name as given, without the '$' escaping that the lookup applies.
        /// </summary>
        public void SetVariableName(string variableName, string containerName)
        {
            _containersNode.SetPropertyValue(variableName, containerName);
        }
    }
}

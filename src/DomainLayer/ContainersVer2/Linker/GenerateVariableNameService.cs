/*
 * Returns the variable name linked to a container and creates the link on first use.
 * GetVariableNameByContainerName asks the ContainersSection for an existing name. When there is
 * none, it builds a name from the container name and writes it back, so later calls find the
 * stored name instead of generating a new one.
 */
using Owen.DeviceContainersVer2;
using System;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
    public sealed class GenerateVariableNameService : IGenerateVariableNameService
    {
        private readonly ContainersSection _containersSection;

        public GenerateVariableNameService(ContainersSection containersSection)
        {
            _containersSection = containersSection;
        }

        public string GetVariableNameByContainerName(string containerName)
        {
            var variableName = _containersSection.GetVariableNameByContainerName(containerName);
            // Null means the section has no property holding this container name; an exception
            // from more than one match passes through unchanged.
            if (variableName == null)
            {
                variableName = GetVariableName(containerName);
                _containersSection.SetVariableName(variableName, containerName);
            }
            return variableName;
        }

        /// <summary>
        /// Turns every '$' and every space into '_' and lowercases the first character if it is
        /// uppercase; for example "Temp Sensor$1" becomes "temp_Sensor_1". An empty name returns
        /// empty before the first-character access.
        /// </summary>
        private static string GetVariableName(string containerName)
        {
            if (containerName.Length == 0) return string.Empty;
            if (containerName.Contains('$'.ToString()))
            {
                containerName = containerName.Replace('$', '_');
            }
            var variableNameChars = containerName.ToCharArray();
            if (char.IsUpper(variableNameChars[0])) variableNameChars[0] = char.ToLowerInvariant(variableNameChars[0]);
            return new string(variableNameChars).Replace(' ', '_');
        }   
    }
}

/*
 * A read-only copy of a project variable (Guid, name, type and comment) that commands, results and
 * events pass around.
 */
using System;

namespace ProgramRelayFbd.Messages
{
    /// <summary>
    /// A project variable as the other contexts see it.
    /// </summary>
    public sealed class VariableData
    {
        /// <summary>
        /// Events such as renames carry this Guid, so the variable stays identified when its name
        /// changes.
        /// </summary>
        public Guid UniqueId { get; }

        public string NameVariable { get; }

        public VariableType Type { get; }

        public string Comment { get; }

        public VariableData(Guid uniqueId, string nameVariable, VariableType type, string comment)
        {
            UniqueId = uniqueId;
            NameVariable = nameVariable;
            Type = type;
            Comment = comment;
        }
    }
}

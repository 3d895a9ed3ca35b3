/*
 * Immutable record of one extension-module variable: owning module id, variable index and data
 * type; the constructor takes them in the order index, type, module id.
 */
using Owen.ProgrammableRelay;
using System;

namespace ProgramRelayFBD.Models
{
    public sealed class ModuleVariableInfoSnapshot
    {
        public Guid ExtensionModuleUId { get; }
        public int VariableIndex { get; }
        public VariableType DataType { get; }
        public ModuleVariableInfoSnapshot(int inputVariableIndex,VariableType variableType,Guid extensionModuleUId)
        {
            this.ExtensionModuleUId = extensionModuleUId;
            this.VariableIndex = inputVariableIndex;
            this.DataType = variableType;
        }
    }
}

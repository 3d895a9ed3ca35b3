/*
 * Immutable snapshot of an element tied to an output of an extension module: the base element
 * snapshot, output variable index, module name, company, the module's Guid, serialized model data,
 * execution order, an optional bit-mask flag and a module variable info snapshot. The constructor
 * stores each argument unchanged and performs no validation.
 */
using System;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements
{
    public sealed class ModuleOutputElementSnapshot
    {
        public ElementSnapshot ElementSnapshot { get;}

        public int OutputVariableIndex { get;}

        public string ModuleName { get; }

        public string Company { get; }

        public Guid ExtensionModuleUId { get; }

        public string ModelSerializedData { get; }

        /// <summary>
        /// Kept exactly as passed in; no range is enforced here.
        /// </summary>
        public int ExecutionOrder { get; }

        /// <summary>
        /// Nullable, so true, false and no value are all possible.
        /// </summary>
        public bool? UsedBitMask { get; }

        public ModuleVariableInfoSnapshot VariableInfoSnapshot { get; }

        public ModuleOutputElementSnapshot(ElementSnapshot elementSnapshot, 
                                            int outputVariableIndex, 
                                            string moduleName, 
                                            string company, 
                                            Guid extensionModuleUId, 
                                            string modelSerializedData, 
                                            int executionOrder,
                                            bool? usedBitMask,
                                            ModuleVariableInfoSnapshot variableInfoSnapshot)
        {
            ElementSnapshot = elementSnapshot;
            OutputVariableIndex = outputVariableIndex;
            ModuleName = moduleName;
            Company = company;
            ExtensionModuleUId = extensionModuleUId;
            ModelSerializedData = modelSerializedData;
            ExecutionOrder = executionOrder;
            UsedBitMask = usedBitMask;
            VariableInfoSnapshot = variableInfoSnapshot;
        }
    }
}

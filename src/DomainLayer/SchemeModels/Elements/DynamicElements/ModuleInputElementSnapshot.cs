/*
 * Immutable snapshot of an element tied to an input of an extension module: besides the base
 * element snapshot it holds the input variable index, module name, company, the module's Guid, the
 * variable type extension, serialized model data and a snapshot of the module variable info. The
 * constructor copies every argument as given with no checks, so null strings or snapshots pass
 * straight through.
 */
using System;
using Owen.General;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements
{
    public sealed class ModuleInputElementSnapshot
    {
        public ElementSnapshot ElementSnapshot { get; }

        public int InputVariableIndex { get; }

        public string ModuleName { get; }

        public string Company { get; }

        /// <summary>
        /// Guid of the extension module, stored as given; Guid.Empty is not rejected.
        /// </summary>
        public Guid ExtensionModuleUId { get; }

        public VariableTypeExtension TypeExtension { get; }

        public string ModelSerializedData { get; }

        public ModuleVariableInfoSnapshot VariableInfoSnapshot { get; }

        public ModuleInputElementSnapshot(ElementSnapshot elementSnapshot,
                                            int inputVariableIndex,
                                            string moduleName,
                                            string company,
                                            Guid extensionModuleUId,
                                            VariableTypeExtension typeExtension,
                                            string modelSerializedData,
                                            ModuleVariableInfoSnapshot variableInfoSnapshot)
        {
            ElementSnapshot = elementSnapshot;
            InputVariableIndex = inputVariableIndex;
            ModuleName = moduleName;
            Company = company;
            ExtensionModuleUId = extensionModuleUId;
            TypeExtension = typeExtension;
            ModelSerializedData = modelSerializedData;
            VariableInfoSnapshot = variableInfoSnapshot;
        }
    }
}

/*
 * Immutable snapshot of an input dynamic element: the base element snapshot plus the input
 * variable index, module name, company, serialized model data, variable type extension and an
 * optional bit-mask flag, each copied unchanged by the constructor and exposed through get-only
 * properties.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements
{
    public sealed class InputDynamicElementSnapshot
    {
        public ElementSnapshot ElementSnapshot { get; }

        public int InputVariableIndex { get; }

        public string ModuleName { get; }

        public string Company { get; }

        public string ModelSerializedData { get; }

        public VariableTypeExtension TypeExtension { get; }

        /// <summary>
        /// Nullable, so a snapshot can hold true, false or no value at all.
        /// </summary>
        public bool? UsedBitMask { get; }

        public InputDynamicElementSnapshot(ElementSnapshot elementSnapshot,
                                            int inputVariableIndex, 
                                            string moduleName, 
                                            string company, 
                                            VariableTypeExtension typeExtension, 
                                            bool? usedBitMask,
                                            string modelSerializedData)
        {
            ElementSnapshot = elementSnapshot;
            InputVariableIndex = inputVariableIndex;
            ModuleName = moduleName;
            Company = company;
            TypeExtension = typeExtension;
            UsedBitMask = usedBitMask;
            ModelSerializedData = modelSerializedData;
        }
    }
}

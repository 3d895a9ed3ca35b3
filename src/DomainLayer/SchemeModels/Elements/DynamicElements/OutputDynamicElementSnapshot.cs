/*
 * Immutable snapshot of an output dynamic element: the base element snapshot, output variable
 * index, module name, company, serialized model data, an optional bit-mask flag and an execution
 * order, all set once by the constructor.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements
{
    public sealed class OutputDynamicElementSnapshot
    {
        public ElementSnapshot ElementSnapshot { get; }

        public int OutputVariableIndex { get; }

        public string ModuleName { get; }

        public string Company { get; }

        public string ModelSerializedData { get; }

        public bool? UsedBitMask { get; }

        public int OrderExecution { get; }

        /// <summary>
        /// The arguments come in a different order from the properties: usedBitMask and
        /// orderExecution come before modelSerializedData, which is last.
        /// </summary>
        public OutputDynamicElementSnapshot(ElementSnapshot elementSnapshot, 
                                            int outputVariableIndex, 
                                            string moduleName, 
                                            string company, 
                                            bool? usedBitMask, 
                                            int orderExecution, 
                                            string modelSerializedData)
        {
            ElementSnapshot = elementSnapshot;
            OutputVariableIndex = outputVariableIndex;
            ModuleName = moduleName;
            Company = company;
            UsedBitMask = usedBitMask;
            OrderExecution = orderExecution;
            ModelSerializedData = modelSerializedData;
        }
    }
}

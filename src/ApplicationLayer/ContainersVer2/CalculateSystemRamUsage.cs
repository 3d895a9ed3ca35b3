/*
 * Estimates how much dynamic RAM a program needs in the device's Calculation storage and reserves
 * it through the program's code generator. Each public method does nothing unless the device
 * architecture has a Calculation storage description, and each needs the device family to be a
 * ContainersVer2System with a RAM section. CalculateByVariables walks every additional variable,
 * picks a sizing rule by the kind of linked variable and its references, and adds the byte counts
 * to per-category totals. It then pads each category to the dynamic-memory alignment and reserves
 * one block for the sum. The other two methods reserve blocks straight from the container
 * descriptions' initial system RAM values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Containers;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public sealed class CalculateSystemRamUsage
    {
        /// <summary>
        /// Keys of the per-call category totals. Sizes for each category from all variables are
        /// added up first, and padding is applied once to each category total rather than to each
        /// variable's share.
        /// </summary>
        private const string ParameterType = "parameterType";
        private const string InputStorage = "InputStorage";
        private const string OutputStorage = "OtputStorage";
        private const string CacheDescriptor = "CacheDescriptorSize";
        private const string ModbusRegisterSize = "ModbusRegisterSize";
        private const string ArchiveRecordSize = "ArchiveRecordSize";

        /// <summary>
        /// Reserves a single block sized from every additional variable, or nothing when there is
        /// no Calculation storage. Unresolved linked variables and variable kinds not tested below
        /// add nothing.
        /// </summary>
        public void CalculateByVariables(IVariableInfoRepository variableRepo, ProgramCode program, IMappingParameterRepository mappingParameterRepository)
        {
            var deviceDescription = program.Generator.DeviceDescription;
            if (deviceDescription.Architecture.StorageDescriptions.FirstOrDefault(item => item.StorageType == StorageType.Calculation) == null)
                //проверка на то, что есть категория Calculation. т.е. метод только для 2.5
            {
                return;
            }
            var calculationDictionary = new Dictionary<string, int>();
            // Checked after the Calculation test, so a device without Calculation storage never
            // needs a RAM section here. Otherwise a missing RAM section or another device family
            // stops the calculation with an exception.
            var ramCalculatingInfo = (deviceDescription.DeviceFamily as ContainersVer2System)?.Ram ?? throw new InvalidOperationException(Resources.RamSectionNotDefined);
            foreach (var additionalVariable in variableRepo.GetAdditionalVariables())
            {
                var variableInfo = variableRepo.GetByUniqueId(additionalVariable.LinkedVariableUId);
                if (variableInfo == null)continue;
                if (variableInfo is VariableInfo)
                {
                    // Only external references count here. They are grouped by the runtime type's
                    // simple name so the names can be matched against nameof in
                    // CalculateByStandardVariable. A reference type with any other name reaches
                    // that switch's default and throws NotSupportedException.
                    var externalReferences = variableInfo.GetReferences()
                        .Where(item => item.IsExternal())
                        .GroupBy(item => item.GetType().Name).ToList();
                    CalculateByStandardVariable(additionalVariable.TypeVariable, externalReferences, ramCalculatingInfo, calculationDictionary);
                }
                else if (variableInfo is NetworkVariableInfo)
                {
                    // A network variable without a mapping parameter is treated as not archivable,
                    // so no archive record size is added for it.
                    var mappingParameter = mappingParameterRepository.LoadByVariableUniqueId(variableInfo.UniqueId);
                    var isArchivable = mappingParameter != null && mappingParameter.IsArchivable;
                    CalculateByNetworkVariable(
                        additionalVariable.TypeVariable, variableInfo.GetReferences(), 
                        ramCalculatingInfo, calculationDictionary, isArchivable);
                }
                else if (variableInfo is RemoteNetworkVariableInfo)
                {
                    // Remote network variables get a fixed allowance no matter what references
                    // them. This is three values of the variable's type, one input and one output
                    // storage, and two cache descriptors.
                    AddSizeTo(calculationDictionary, ParameterType, 3 * Architecture.SizeOf(additionalVariable.TypeVariable));
                    AddSizeTo(calculationDictionary, InputStorage, ramCalculatingInfo.InputSize);
                    AddSizeTo(calculationDictionary, OutputStorage, ramCalculatingInfo.OutputSize);
                    AddSizeTo(calculationDictionary, CacheDescriptor, 2 * ramCalculatingInfo.CacheDescriptorSize);
                }
            }

            var alignment = ramCalculatingInfo.AllocateDynamicMemoryAlignment;
            // Each category total gets its own padding before the sum. For example, if
            // ParameterType totals 10 and GetPadding with the alignment gives 2, that category
            // adds 12. An empty dictionary sums to 0, and that zero-size block is still passed to
            // ReserveMemoryBlock.
            ReserveMemoryBlock(calculationDictionary.Sum(item => item.Value + item.Value.GetPadding(alignment)), program);
        }
        
        /// <summary>
        /// Reserves one block per extension module, not one combined block. Each block is the sum
        /// of that module's container initial RAM values, with each value padded on its own. An
        /// empty sequence reserves nothing.
        /// </summary>
        public void CalculateByExtensionModules(IEnumerable<DeviceExtensionModel> extensionModuleModels, ProgramCode program)
        {
            if (program.Generator.DeviceDescription.Architecture.StorageDescriptions.All(item => item.StorageType != StorageType.Calculation))
            {
                return;
            }
            // Unlike the other methods, a non-ContainersVer2System family throws here without a
            // resource message.
            var containersVer2System = program.Generator.DeviceDescription.DeviceFamily as ContainersVer2System ?? throw new InvalidOperationException();
            var alignment = (containersVer2System.Ram ?? throw new InvalidOperationException(Resources.RamSectionNotDefined)).AllocateDynamicMemoryAlignment;
            foreach (var extensionModuleModel in extensionModuleModels)
            {
                ReserveMemoryBlock(extensionModuleModel.DeviceDescription.DeviceFamily.ContainerDescriptions.Sum(item => item.InitialSystemRamValue + item.InitialSystemRamValue.GetPadding(alignment)), program);
            }
        }
        
        /// <summary>
        /// Reserves the Modbus master container's initial RAM, but only when at least one remote
        /// slave device model exists and the device has Calculation storage.
        /// </summary>
        public void CalculateByMasterModbus(IRemoteSlaveDeviceModelRepository remoteSlaveDeviceModelRepo, ProgramCode program)
        {
            if (!remoteSlaveDeviceModelRepo.GetAll().Any()
                || program.Generator.DeviceDescription.Architecture.StorageDescriptions.All(item => item.StorageType != StorageType.Calculation))
            {
                return;
            }
            var containersVer2System = (program.Generator.DeviceDescription.DeviceFamily as ContainersVer2System);
            if (containersVer2System == null)
            {
                throw new InvalidOperationException();
            }
            var alignment = (containersVer2System.Ram ?? throw new InvalidOperationException(Resources.RamSectionNotDefined)).AllocateDynamicMemoryAlignment;
            ISpecification<ContainerDescription> specification = MasterModbusContainerSpecification.Instance;
            // SingleOrDefault throws if more than one container description matches the master
            // Modbus specification. The null-coalescing throw covers the case where none matches,
            // so exactly one must exist.
            var containerDescription = containersVer2System.ContainerDescriptions.SingleOrDefault(specification.IsSatisfied) 
                                       ?? throw new InvalidOperationException();
            ReserveMemoryBlock(containerDescription.InitialSystemRamValue + containerDescription.InitialSystemRamValue.GetPadding(alignment), program);
        }

        /// <summary>
        /// Every reservation in this class goes through here, always into Calculation storage. Each
        /// call asks the generator for a separate block of the given size.
        /// </summary>
        private static void ReserveMemoryBlock(int size, ProgramCode program)
        {
            program.Generator.ReserveMemoryBlock(StorageType.Calculation, size);
        }
        
        /// <summary>
        /// Adds sizes for an ordinary variable, one reference group at a time. A variable
        /// referenced from several sources, such as both a container and a visualization, gets the
        /// allowance for each source added together.
        /// </summary>
        private static void CalculateByStandardVariable(VariableType variableType, IEnumerable<IGrouping<string, BaseReferenceToVariableDescriptor>> externalReferences, RamCalculatingInfo ramCalculatingInfo, IDictionary<string, int> calculationDictionary)
        {
            var service = new DetermineReferenceActionService();
            foreach (var groupedReferences in externalReferences)
            {
                switch (groupedReferences.Key)
                {
                    case nameof(VariableReferenceFromContainer):
                        // Container references are split again by their own ReferenceAction. Only
                        // DimContext and Init add sizes; any other action in this group is passed
                        // over without adding or throwing.
                        foreach (var groupedItem in groupedReferences.GroupBy(item => item.ReferenceAction))
                        {
                            switch (groupedItem.Key)
                            {
                                case ReferenceAction.DimContext:
                                    // At most one DimContext reference from containers is allowed
                                    // per variable; two or more throw
                                    // ReferencesCountMoreOneException.
                                    if (groupedItem.Count() > 1)
                                    {
                                        throw new ReferencesCountMoreOneException();
                                    }
                                    var reference = groupedItem.Cast<VariableReferenceFromContainer>().ElementAt(0);
                                    // Container references carry their own parameter type size, so
                                    // this uses reference.ParameterTypeSize instead of the size of
                                    // the variable type. For example, a DimContext reference with
                                    // ParameterTypeSize 4 adds 8 to ParameterType, two input
                                    // storages and one cache descriptor.
                                    AddSizeTo(calculationDictionary, ParameterType, reference.ParameterTypeSize * 2);
                                    AddSizeTo(calculationDictionary, InputStorage, ramCalculatingInfo.InputSize * 2);
                                    AddSizeTo(calculationDictionary, CacheDescriptor, ramCalculatingInfo.CacheDescriptorSize);
                                    break;
                                case ReferenceAction.Init:
                                    // The same single-reference rule holds for Init. An Init
                                    // reference with ParameterTypeSize 4 adds 12 to ParameterType
                                    // plus one input, one output and one cache descriptor.
                                    if (groupedItem.Count() > 1)
                                    {
                                        throw new ReferencesCountMoreOneException();
                                    }
                                    reference = groupedItem.Cast<VariableReferenceFromContainer>().ElementAt(0); 
                                    AddSizeTo(calculationDictionary, ParameterType, reference.ParameterTypeSize * 3);
                                    AddSizeTo(calculationDictionary, InputStorage, ramCalculatingInfo.InputSize);
                                    AddSizeTo(calculationDictionary, OutputStorage, ramCalculatingInfo.OutputSize);
                                    AddSizeTo(calculationDictionary, CacheDescriptor, ramCalculatingInfo.CacheDescriptorSize);
                                    break;
                            }
                        }
                        break;
                    case nameof(VariableReferenceFromVisualization):
                        // The action is decided by the service from the whole visualization group
                        // together, so one variable gets one allowance however many visualization
                        // references it has.
                        switch (service.DetermineByReferencesFromVisualization(groupedReferences.Cast<VariableReferenceFromVisualization>()))
                        {
                            case ReferenceAction.Init:
                                AddSizeTo(calculationDictionary, ParameterType, 3 * Architecture.SizeOf(variableType));
                                AddSizeTo(calculationDictionary, InputStorage, ramCalculatingInfo.InputSize);
                                AddSizeTo(calculationDictionary, OutputStorage, ramCalculatingInfo.OutputSize);
                                AddSizeTo(calculationDictionary, CacheDescriptor, 2 * ramCalculatingInfo.CacheDescriptorSize);
                                break;
                            case ReferenceAction.Listener:
                                // Listener costs one more value and one more input storage than
                                // Init: four values of the type instead of three.
                                AddSizeTo(calculationDictionary, ParameterType, 4 * Architecture.SizeOf(variableType));
                                AddSizeTo(calculationDictionary, InputStorage, 2 * ramCalculatingInfo.InputSize);
                                AddSizeTo(calculationDictionary, OutputStorage, ramCalculatingInfo.OutputSize);
                                AddSizeTo(calculationDictionary, CacheDescriptor, 2 * ramCalculatingInfo.CacheDescriptorSize);
                                break;
                            default:
                                throw new NotSupportedException();
                        }
                        break;
                    case nameof(VariableReferenceFromMasterModbus):
                        // The service decides one action from all master Modbus references
                        // together. Only Init is accepted; any other result throws
                        // NotSupportedException.
                        switch (service.DetermineByReferencesFromMasterModbus(groupedReferences.Cast<VariableReferenceFromMasterModbus>()))
                        {
                            case ReferenceAction.Init:
                                AddSizeTo(calculationDictionary, ParameterType, 3 * Architecture.SizeOf(variableType));
                                AddSizeTo(calculationDictionary, InputStorage, ramCalculatingInfo.InputSize);
                                AddSizeTo(calculationDictionary, OutputStorage, ramCalculatingInfo.OutputSize);
                                AddSizeTo(calculationDictionary, CacheDescriptor, 2 * ramCalculatingInfo.CacheDescriptorSize);
                                break;
                            default:
                                throw new NotSupportedException();
                        }
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
        }
        
        /// <summary>
        /// Adds sizes for a network variable. Unlike ordinary variables, it also counts the Modbus
        /// register size, plus an archive record when the mapping parameter marks it archivable.
        /// </summary>
        private static void CalculateByNetworkVariable(VariableType variableType,
            IEnumerable<BaseReferenceToVariableDescriptor> references,
            RamCalculatingInfo ramCalculatingInfo, IDictionary<string, int> calculationDictionary,
            bool isArchivable)
        {
            var allReferences = references.ToList();
            var externalReferences = allReferences.Where(item => item.IsExternal()).ToList();
            if (!externalReferences.Any())//if there is no references
            {
                // if any internal reference from network var
                if (allReferences.Any(item => item.IsInternal()))
                {
                    // With only internal references, the variable still needs three values of its
                    // type, one input, one output and a single cache descriptor, plus the register
                    // and optional archive record.
                    AddSizeTo(calculationDictionary, ParameterType, 3 * Architecture.SizeOf(variableType));
                    AddSizeTo(calculationDictionary, InputStorage, ramCalculatingInfo.InputSize);
                    AddSizeTo(calculationDictionary, OutputStorage, ramCalculatingInfo.OutputSize);
                    AddSizeTo(calculationDictionary, CacheDescriptor, ramCalculatingInfo.CacheDescriptorSize);
                    AddSizeTo(calculationDictionary, ModbusRegisterSize, ramCalculatingInfo.ModbusRegisterSize);
                    if (isArchivable)
                    {
                        AddSizeTo(calculationDictionary, ArchiveRecordSize, ramCalculatingInfo.ArchiveRecordSize);
                    }
                    return;
                }
            }

            // Reached when external references exist, or when there are no references of either
            // kind. Only visualization references among the externals decide the action here;
            // other external kinds do not change the result.
            var service = new DetermineReferenceActionService();

            var visualizerAction = service.DetermineByReferencesFromVisualization(externalReferences.OfType<VariableReferenceFromVisualization>());
            switch (visualizerAction)
            {
                case ReferenceAction.Init:
                    // Init and Listener from visualization add the same amounts for network
                    // variables: four values, two inputs, one output, two cache descriptors and
                    // the register.
                    AddSizeTo(calculationDictionary, ParameterType, 4 * Architecture.SizeOf(variableType));
                    AddSizeTo(calculationDictionary, InputStorage, 2 * ramCalculatingInfo.InputSize);
                    AddSizeTo(calculationDictionary, OutputStorage, ramCalculatingInfo.OutputSize);
                    AddSizeTo(calculationDictionary, CacheDescriptor, 2 * ramCalculatingInfo.CacheDescriptorSize);
                    AddSizeTo(calculationDictionary, ModbusRegisterSize, ramCalculatingInfo.ModbusRegisterSize);
                    if (isArchivable)
                    {
                        AddSizeTo(calculationDictionary, ArchiveRecordSize, ramCalculatingInfo.ArchiveRecordSize);
                    }
                    break;
                case ReferenceAction.Listener:
                    AddSizeTo(calculationDictionary, ParameterType, 4 * Architecture.SizeOf(variableType));
                    AddSizeTo(calculationDictionary, InputStorage, 2 * ramCalculatingInfo.InputSize);
                    AddSizeTo(calculationDictionary, OutputStorage, ramCalculatingInfo.OutputSize);
                    AddSizeTo(calculationDictionary, CacheDescriptor, 2 * ramCalculatingInfo.CacheDescriptorSize);
                    AddSizeTo(calculationDictionary, ModbusRegisterSize, ramCalculatingInfo.ModbusRegisterSize);
                    if (isArchivable)
                    {
                        AddSizeTo(calculationDictionary, ArchiveRecordSize, ramCalculatingInfo.ArchiveRecordSize);
                    }
                    break;
                default:
                    throw new NotSupportedException();
                // Nope adds nothing. Sitting after the default label does not matter, since a
                // switch matches case labels regardless of their order.
                case ReferenceAction.Nope:
                    break;
            }
        }
        
        /// <summary>
        /// Creates the category with the given size on first use and adds to it after that. A zero
        /// size still creates the key, so that category is included when the totals are padded and
        /// summed.
        /// </summary>
        private static void AddSizeTo(IDictionary<string, int> calculationDictionary, string category, int size)
        {
            if (!calculationDictionary.ContainsKey(category))
            {
                calculationDictionary[category] = size;
            }
            else
            {
                calculationDictionary[category] += size;
            }
        }
    }
}

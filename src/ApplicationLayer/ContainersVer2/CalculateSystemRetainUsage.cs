/*
 * Computes how many bytes of system-retain memory a program needs and reserves them through the
 * program's generator. Sizing by variables walks the retain additional variables in address order
 * and adds size and padding for each one that IsUsed accepts. The total is then reserved as one
 * block. Sizing by extension modules reserves one block per module. Both return without reserving
 * anything when the program's device description declares no SystemRetain storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public sealed class CalculateSystemRetainUsage
{
    public void CalculateByVariables(IVariableInfoRepository variableRepo, ProgramCode program, IMappingParameterRepository mappingParameterRepo)
    {
        var deviceDescription = program.Generator.DeviceDescription;
        if (IsSystemRetainNotDefined(deviceDescription))
        {
            return;
        }
        int tmpSize = 0;
        // Each retain variable is paired with the info it links to, and a missing link throws
        // InvalidOperationException before anything is reserved. The comparer fixes the layout
        // order, and padding depends on the running offset, so another order could give another
        // total.
        foreach ((var variableInfo, var realVariable) in variableRepo.GetAdditionalVariables().Where(item => item.StorageType == StorageType.Retain).Select(item => (variableInfo: variableRepo.GetByUniqueId(item.LinkedVariableUId) ?? throw new InvalidOperationException(), realVariable: item.GetRealVariable(program)))
            .OrderBy(item => (realVariable: item.realVariable, mappingParameter: item.variableInfo is not null ? mappingParameterRepo.LoadByVariableUniqueId(item.variableInfo.UniqueId) : default(MappingParameter)), VariableAddressComparer.InstanceByVariable))
        {
            // Unused variables add neither size nor padding, so they do not shift later offsets.
            if (IsUsed(variableInfo, mappingParameterRepo))
            {
                tmpSize += AllocateVariable(realVariable, tmpSize, deviceDescription.Architecture.Alignment);
            }
        }

        ReserveMemoryBlock(tmpSize, program, deviceDescription.Architecture.Alignment);
    }

    public void CalculateByExtensionModules(IEnumerable<DeviceExtensionModel> extensionModuleModels, ProgramCode program)
    {
        // The check uses the program's own device, not each module's, so all modules are skipped
        // together when that device lacks SystemRetain.
        if (IsSystemRetainNotDefined(program.Generator.DeviceDescription))
        {
            return;
        }
        foreach (var module in extensionModuleModels)
        {
            var deviceDescription = module.DeviceDescription;
            // For each module, every container's initial system-retain value is padded with that
            // module's alignment and summed, and the sum is reserved as a separate block.
            ReserveMemoryBlock(deviceDescription.DeviceFamily.ContainerDescriptions.Sum(item => item.InitialSystemRetainValue + item.InitialSystemRetainValue.GetPadding(deviceDescription.Architecture.Alignment, deviceDescription.Architecture.Alignment)), program, deviceDescription.Architecture.Alignment);
        }
    }

    private static bool IsSystemRetainNotDefined(DeviceDescription deviceDescription)
    {
        return deviceDescription.Architecture.StorageDescriptions.All(item => item.StorageType != StorageType.SystemRetain);
    }

    private static int AllocateVariable(BaseVariable realVariable, int size, int alignment)
    {
        var variableSize = Architecture.SizeOf(realVariable.Template.ValueType);
        // Returns the padding GetPadding gives for this offset and size, plus the size itself; the
        // caller adds the result to its running offset.
        return size.GetPadding(variableSize, alignment) + variableSize;
    }

    private static void ReserveMemoryBlock(int size, ProgramCode program, int alignment)
    {
        program.Generator.ReserveMemoryBlock(StorageType.SystemRetain, size + size.GetPadding(alignment, alignment));
    }

    private static bool IsUsed(BaseVariableInfo variableInfo, IMappingParameterRepository mappingParameterRepo)
    {
        // Only external references count; they are grouped by runtime type name and matched
        // against nameof values below.
        var groups = variableInfo.GetReferences().Where(item => item.IsExternal())
            .GroupBy(item => item.GetType().Name).ToList();
        var determineReferenceAction = new DetermineReferenceActionService();

        // A network variable is used if visualization access is bidirectional, or else if its
        // mapping parameter is missing or its IsEditable is not false (null compares unequal to
        // false). A VariableInfo is used when a container writes it or visualization access is
        // bidirectional, and Modbus master references never count. Unknown reference types throw
        // NotSupportedException, and other variable kinds are unused.
        var isUsed = variableInfo switch
        {
            NetworkVariableInfo => groups.Any(item => item.Key switch
            {
                nameof(VariableReferenceFromVisualization) => determineReferenceAction
                        .DetermineByReferencesFromVisualization(item.Cast<VariableReferenceFromVisualization>()) is ReferenceAction.Bidirectional,
                _ => throw new NotSupportedException()
            }) || mappingParameterRepo.LoadByVariableUniqueId(variableInfo.UniqueId)?.IsEditable != false,
            VariableInfo =>
                groups.Any(item => item.Key switch
                {
                    nameof(VariableReferenceFromContainer) => item.Any(r => r.ReferenceAction is ReferenceAction.Write),
                    nameof(VariableReferenceFromVisualization) => determineReferenceAction
                        .DetermineByReferencesFromVisualization(item.Cast<VariableReferenceFromVisualization>()) is ReferenceAction.Bidirectional,
                    nameof(VariableReferenceFromMasterModbus) => false,
                    _ => throw new NotSupportedException()
                } 
            ),
            _ => false
        };

        return isUsed;
    }
}

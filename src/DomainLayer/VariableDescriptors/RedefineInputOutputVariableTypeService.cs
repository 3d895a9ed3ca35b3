/*
 * Changes a variable template's value type to a required type, choosing the result from the size
 * of the current type.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors;

using System;

using Owen.ProgrammableRelay;

using ProgramRelayFBD.Properties;
using ProgramRelayFBD.DomainLayer;

using Resources = Properties.Resources;

internal sealed class RedefineInputOutputVariableTypeService
{
    public void Redefine(VariableType requiredVariableType, BaseVariable realVariable)
    {
        // Throws unless the storage is Input or Output, or the storage is Global, or the value
        // type is Bit.
        if (realVariable.Template.StorageType is not 
            (StorageType.Input or StorageType.Output) && IsNotBitMask(realVariable))
        {
            throw new InvalidOperationException();
        }

        if(realVariable.Template.ValueType == requiredVariableType)
        {
            return;
        }

        // For example, a required Bit on a type of size 4 gives BitMaskArray, and on a type of
        // size 1 gives Bit. Any other size throws NotSupportedException, as does any required type
        // other than UnsignedInteger4, Bit or BitMaskArray.
        realVariable.Template.ValueType = requiredVariableType switch
        {
            VariableType.UnsignedInteger4 => realVariable.Template.ValueType switch
            {
                VariableType.UnsignedInteger4 => VariableType.UnsignedInteger4,
                _ => (Architecture.SizeOf(realVariable.Template.ValueType) switch
                {
                    4 => VariableType.UnsignedInteger4,
                    _ => throw new NotSupportedException()
                })
            },
            VariableType.BitMaskArray or VariableType.Bit =>
                Architecture.SizeOf(realVariable.Template.ValueType) switch
                {
                    1 => VariableType.Bit,
                    4 => VariableType.BitMaskArray,
                    _ => throw new NotSupportedException()
                },
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// True when the storage is not Global and the type is not Bit.
    /// </summary>
    private static bool IsNotBitMask(BaseVariable realVariable)
    {
        return realVariable.Template.StorageType != StorageType.Global
            && realVariable.Template.ValueType != VariableType.Bit;
    }
}

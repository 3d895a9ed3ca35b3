/*
 * Compares variable infos so that two service variables are equal when their variable descriptors
 * are equal, and every other pair is unequal.
 */
using System.Collections.Generic;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.DomainLayer.Helper;

internal sealed class ServiceVariableEqualityComparer : IEqualityComparer<BaseVariableInfo>
{
    /// <summary>
    /// Instance of <see cref="ServiceVariableEqualityComparer"/>.
    /// </summary>
    public static ServiceVariableEqualityComparer Instance => _instance;

    private ServiceVariableEqualityComparer()
    {
    }

    /// <inheritdoc />
    public bool Equals(BaseVariableInfo x, BaseVariableInfo y)
    {
        // Both arguments must be ServiceVariableInfo. Any other combination gives false, even the
        // same object passed twice.
        return x switch
        {
            ServiceVariableInfo serviceVariableInfoX when y is ServiceVariableInfo serviceVariableInfoY => Equals(serviceVariableInfoX.VariableDescriptor, serviceVariableInfoY.VariableDescriptor),
            _ => false
        };
    }

    /// <inheritdoc />
    public int GetHashCode(BaseVariableInfo obj)
    {
        // Other objects fall back to their own hash. This stays consistent because they never
        // compare equal.
        return obj switch
        {
            ServiceVariableInfo serviceVariableInfo => serviceVariableInfo.VariableDescriptor.GetHashCode(),
            _ => obj.GetHashCode()
        };
    }

    private static readonly ServiceVariableEqualityComparer _instance = new();
}

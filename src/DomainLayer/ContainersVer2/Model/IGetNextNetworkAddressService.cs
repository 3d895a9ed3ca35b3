/*
 * Computes the next register and bit for a variable type from storages and device variables. It
 * returns success as a bool and gives the values through out parameters.
 */
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

internal interface IGetNextNetworkAddressService
{
    bool GetNextAddress(
        IEnumerable<StorageDescription> storages,
        IEnumerable<IRs485VariableInfo> deviceVariables,
        VariableType variableType, out uint register,
        out uint bit);
}

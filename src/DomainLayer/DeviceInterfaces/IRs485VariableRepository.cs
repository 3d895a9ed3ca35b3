/*
 * Looks up RS485 variable info by its model unique id.
 */
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.DeviceInterfaces;
public interface IRs485VariableRepository
{
    IRs485VariableInfo GetByUniqueId(Guid variableModelUId);
}

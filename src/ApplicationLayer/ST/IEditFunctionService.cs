/*
 * Opens editing for the function identified by its Guid.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.ST;

public interface IEditFunctionService
{
    void EditByFunctionId(Guid functionId);
}

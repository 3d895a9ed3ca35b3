/*
 * Searches a project document for usages of a function, returning UsageData either for a general
 * lookup or for observation.
 */
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST;

public interface IFindFunctionUsagesService
{
    IEnumerable<UsageData> FindByFunction(Function function, DrawingDocument projectDocument);
    IEnumerable<UsageData> FindForObservation(Function function, DrawingDocument projectDocument);
}

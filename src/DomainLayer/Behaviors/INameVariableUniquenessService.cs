/*
 * Takes a sequence of variable descriptors and returns a sequence of them after a name check.
 */
namespace ProgramRelayFBD.DomainLayer.Behaviors;

internal interface INameVariableUniquenessService
{
    IEnumerable<BaseVariableInfo> Check(IEnumerable<BaseVariableInfo> variableInfos);
}

/*
 * Generates extra building elements for one variable descriptor from compiler data.
 */
using Owen.Compiling;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IGenerateAdditionalLogicElementsService
{
    IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data);
}

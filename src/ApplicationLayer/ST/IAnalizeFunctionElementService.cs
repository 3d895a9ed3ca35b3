/*
 * Analyzes an ST function element against program code and a compiled-function repository, in two
 * forms: a standard one and a variant whose name says it leaves the stack unchanged.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST;

public interface IAnalizeFunctionElementService
{
    void Analize(StFunctionElement element, ProgramCode program, ICompiledFunctionRepository compiledFunctionRepository);
    void AnalizeWithoutStackChanging(StFunctionElement element, ProgramCode program, ICompiledFunctionRepository compiledFunctionRepo);
}

/*
 * Compiles functions with a Generator, using a compiled-function repository.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST;

public interface ICompileAllFunctionsService
{
    void Compile(Generator generator, ICompiledFunctionRepository compiledFunctionRepo);
}

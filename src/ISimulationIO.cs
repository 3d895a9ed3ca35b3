/*
 * Connects the simulation IO to a compiler, and resets or disconnects it.
 */
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD
{
    public interface ISimulationIO
    {
        void InitializeIO(BaseCompiler compiler);
        void DeinitializeIO();
        void ResetIO(BaseCompiler compiler);
    }
}

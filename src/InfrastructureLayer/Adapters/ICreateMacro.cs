using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Turns the current selection into a new macro.
    /// </summary>
    public interface ICreateMacro
    {
        Task CreateMacroFromSelection();
    }
}

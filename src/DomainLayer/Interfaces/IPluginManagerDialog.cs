/*
 * Contract for a plugin manager dialog; ShowDialog returns a bool outcome.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IPluginManagerDialog
    {
        bool ShowDialog();
    }
}

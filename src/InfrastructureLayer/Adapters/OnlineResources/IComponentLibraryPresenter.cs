/*
 * Presenter for the component library that loads macro and device template components from files
 * and reports errors, successes, progress with text, and hides progress.
 */
using System.Threading.Tasks;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public interface IComponentLibraryPresenter
    {
        Task LoadMacroComponent(string componentFile);
        Task LoadDeviceTemplateComponent(string componentFile);
        void AddErrorToLog(string message);
        void AddSuccess(string message);
        void SetProgressValue(int value, string text);
        void HideProgress();
    }
}

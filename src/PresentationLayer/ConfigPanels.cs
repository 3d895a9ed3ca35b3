using System.IO;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Details;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Keeps the layout of the docking panels of the main window between sessions, in a file of the user's
    /// application data (<see cref="MyDockingFrameworkState"/> writes it as JSON).
    /// </summary>
    internal static class ConfigPanels
    {
        private static string FileName => Path.Combine(Application.UserAppDataPath, "Panels.json");

        /// <summary>Restores the layout of the last session; with none saved the window keeps its own layout.</summary>
        public static void OpenConfig(IDockManagerContainer form)
        {
            if (!File.Exists(FileName))
                return;
            using (var stream = File.OpenRead(FileName))
                new MyDockingFrameworkState(form.DockManager).Load(stream);
        }

        /// <summary>Stores the current layout for the next session.</summary>
        public static void SaveConfig(IDockManagerContainer form)
        {
            using (var stream = File.Create(FileName))
                new MyDockingFrameworkState(form.DockManager).Save(stream);
        }
    }
}

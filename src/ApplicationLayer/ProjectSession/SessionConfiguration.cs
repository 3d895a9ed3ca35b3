/*
 * Keeps per-session settings for the variables table; the configuration is replaced with a fresh,
 * empty one whenever the view reports that all documents were closed.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSession
{
    /// <summary>
    /// Хранит конфигурации текущей сессии
    /// </summary>
    internal sealed class SessionConfiguration
    {
        public ConfigVariablesViewModel VariablesViewConfiguration { get; private set; } = new ConfigVariablesViewModel();

        public SessionConfiguration(IFormView view)
        {
            view.ClosedAllDocuments += delegate { VariablesViewConfiguration = new ConfigVariablesViewModel(); };
        }
    }
}

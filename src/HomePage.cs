/*
 * The two pages that can be used as the home page.
 */
namespace ProgramRelayFBD
{
    internal enum HomePage
    {
        ProjectScheme,
        FirstScreen
    }
}

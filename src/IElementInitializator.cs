/*
 * One call that sets up an element.
 */
namespace ProgramRelayFBD
{
    interface IElementInitializator
    {
        void InitializeElement();
    }
}

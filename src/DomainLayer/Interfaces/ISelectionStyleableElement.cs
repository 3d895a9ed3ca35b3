/*
 * Switches an element's style among default, warning and error states, and has a DefreezeState
 * call.
 */
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    interface ISelectionStyleableElement
    {
        void SetDefaultState();
        void SetWarningState();
        void SetErrorState();
        void DefreezeState();
    }
}

/*
 * Shared main-form state whose OnActiveViewChanged does nothing, so changing views here neither
 * toggles the library browser nor marks the program for an update, unlike the default state.
 */
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.PresentationLayer;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates
{
    internal sealed class DeserializingMainFormState : BaseMainFormState
    {
        public static BaseMainFormState Instance { get; } = new DeserializingMainFormState();
        private DeserializingMainFormState() { }

        internal override void OnActiveViewChanged(IFormView form)
        {
            
        }
    }
}

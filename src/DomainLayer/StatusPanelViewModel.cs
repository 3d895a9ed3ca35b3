/*
 * View model holding a status text; setting Text stores the value with no further action.
 */
using ProgramRelayFBD.MVP;

namespace ProgramRelayFBD.DomainLayer
{
    internal sealed class StatusPanelViewModel : BaseViewModel
    {
        private string _text;

        public string Text {
            get {
                return _text;
            }
            set {
                _text = value;
            }
        }}
}

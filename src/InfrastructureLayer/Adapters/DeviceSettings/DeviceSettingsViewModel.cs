/*
 * Holds the dialog's bindable state: whether reading is allowed and which controls fill the top
 * and main areas. Each setter stores the value and raises a change notification on every
 * assignment, even when the value is unchanged, so bound views refresh every time.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings
{
    public sealed class DeviceSettingsViewModel : MVP.BaseViewModel
    {
        private bool _readButtonEnabled;

        public bool ReadButtonEnabled
        {
            get => _readButtonEnabled;
            set
            {
                _readButtonEnabled = value;
                OnPropertyChanged(nameof(ReadButtonEnabled));
            }
        }

        private Control _currentTopContent;

        public Control CurrentTopContent
        {
            get => _currentTopContent;
            set
            {
                _currentTopContent = value;
                OnPropertyChanged(nameof(CurrentTopContent));
            }
        }

        private Control _currentMainContent;

        public Control CurrentMainContent
        {
            get => _currentMainContent;
            set
            {
                _currentMainContent = value;
                OnPropertyChanged(nameof(CurrentMainContent));
            }
        }
    }
}

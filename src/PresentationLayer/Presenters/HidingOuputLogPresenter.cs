/*
 * Keeps an ordered log of error and success messages, and exposes a filtered text view plus
 * per-type counts for data binding. Every message is stored in _messages whatever the filters are,
 * and it is also appended to LogText when its type is shown. Toggling ShowError or ShowSuccess
 * rebuilds LogText from the stored list, so both routes give the same text. IsShown only switches
 * LogHeight between 200 and 0, and the progress properties just store values and raise change
 * notifications.
 */
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    public class HidingOuputLogPresenter : MVP.BaseViewModel, IMessageLog
    {
        private const int DefaultLogHeight = 200;
        private readonly string _errorBaseText;
        private readonly string _successBaseText;

        /// <summary>
        /// Messages in arrival order, each tagged with its type; this is the source for the counts
        /// and for rebuilding the text.
        /// </summary>
        private readonly List<(MessageType, string)> _messages;

        private bool _isShown;
        private string? _progressText;
        private int _progressValue;
        private bool _progressVisible;
        private int _logHeight;
        private bool _showError;
        private bool _showSuccess;
        /// <summary>
        /// Null until the first shown message, a filter change or ClearMessages assigns it.
        /// </summary>
        private string? _logText;
        private string? _logName;

        /// <summary>
        /// Counted by scanning the whole list on each read, so every ErrorName read costs time in
        /// proportion to the stored messages.
        /// </summary>
        private int ErrorMessageCount
        {
            get { return _messages.Count(m => m.Item1 == MessageType.Error); }
        }

        private int SuccessMessageCount
        {
            get { return _messages.Count(m => m.Item1 == MessageType.Success); }
        }

        public bool ProgressVisible
        {
            get { return _progressVisible; }
            set
            {
                _progressVisible = value;
                OnPropertyChanged(nameof(ProgressVisible));
            }
        }

        public string ProgressText
        {
            get { return _progressText ?? string.Empty; }
            set
            {
                _progressText = value;
                OnPropertyChanged(nameof(ProgressText));
            }
        }

        public int ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged(nameof(ProgressValue));
            }
        }

        public bool IsShown
        {
            get { return _isShown; }
            set
            {
                // Only a real change resets the height. For example, if the view has set LogHeight
                // to 350, setting IsShown to true again keeps 350. IsShown raises no notification
                // of its own, only LogHeight's.
                if (_isShown == value) return;
                _isShown = value;
                LogHeight = value ? DefaultLogHeight : 0;
            }
        }

        public int LogHeight
        {
            get { return _logHeight; }
            set
            {
                if (_logHeight == value) return;
                _logHeight = value;
                OnPropertyChanged(nameof(LogHeight));
            }
        }

        public bool ShowError
        {
            get { return _showError; }
            set
            {
                // The filter is stored before UpdateText so the rebuild sees the new value.
                _showError = value;
                UpdateText();
                OnPropertyChanged(nameof(ShowError));
            }
        }

        public bool ShowSuccess
        {
            get { return _showSuccess; }
            set
            {
                _showSuccess = value;
                UpdateText();
                OnPropertyChanged(nameof(ShowSuccess));
            }
        }

        public string LogText
        {
            get { return _logText!; }
            set
            {
                _logText = value;
                OnPropertyChanged(nameof(LogText));
            }
        }

        public string LogName
        {
            get { return _logName!; }
            set
            {
                _logName = value;
                OnPropertyChanged(nameof(LogName));
            }
        }

        public string ErrorName
        {
            // For example, base text "Errors" with three stored error messages gives "Errors: 3".
            get { return $"{_errorBaseText}: {ErrorMessageCount}"; }
        }

        public string SuccessName
        {
            get { return $"{_successBaseText}: {SuccessMessageCount}"; }
        }

        public HidingOuputLogPresenter(string nameText, string errorBaseText, string successBaseText)
        {
            _showError = true;
            _showSuccess = true;
            _logName = nameText;
            _messages = new List<(MessageType, string)>();
            _errorBaseText = errorBaseText;
            _successBaseText = successBaseText;
        }

        public void AddError(string errorMessage)
        {
            _messages.Add((MessageType.Error, errorMessage));
            // LogText starts null, and null + string concatenates as empty, so the first message
            // yields just that message and a newline. ErrorName is raised even when the message is
            // hidden, because the count still includes it.
            if (_showError) LogText += errorMessage + Environment.NewLine;
            OnPropertyChanged(nameof(ErrorName));
        }

        public void AddSuccess(string successMessage)
        {
            _messages.Add((MessageType.Success, successMessage));
            if (_showSuccess) LogText += successMessage + Environment.NewLine;
            OnPropertyChanged(nameof(SuccessName));
        }

        public void ClearMessages()
        {
            _messages.Clear();
            // Empties the store and sets LogText to an empty string rather than back to null.
            LogText = "";
        }

        private void UpdateText()
        {
            // Because && binds tighter than ||, the text is cleared when both filters are off or
            // when nothing is stored.
            if (!_showError && !_showSuccess || _messages.Count == 0)
            {
                LogText = "";
                return;
            }

            // The rebuild keeps arrival order. With Error "a" then Success "b" and ShowError
            // false, LogText becomes "b" plus a newline. AppendLine uses Environment.NewLine,
            // matching the incremental appends.
            var textBuilder = new StringBuilder();
            foreach ((MessageType messageType, string messageText) in _messages)
                if (messageType is MessageType.Error && _showError ||
                    _showSuccess && messageType is MessageType.Success) textBuilder.AppendLine(messageText);
            LogText = textBuilder.ToString();
        }

        private enum MessageType
        {
            Error,
            Success
        }
    }
}

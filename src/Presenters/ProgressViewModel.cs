using System;
using Owen.General.Interfaces;
using ProgramRelayFBD.MVP;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// State of a progress display (a progress form or the library progress bar of the main window):
    /// its text, whether it is shown, the current value and the maximum, or a marquee with no value.
    /// </summary>
    public class ProgressViewModel : BaseViewModel, IProgress<int>, IProgressHost<int>, ApplicationLayer.ProjectSerialization.IProgressPresenter
    {
        private string _text;
        private bool _isMarqueStyle;
        private bool _visibled;
        private int _value;
        private int _maxValue = 100;

        /// <summary>
        /// Text shown above the progress.
        /// </summary>
        public string Text
        {
            get => _text;
            set { _text = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The progress runs as a marquee: the work reports no value.
        /// </summary>
        public bool IsMarqueStyle
        {
            get => _isMarqueStyle;
            set { _isMarqueStyle = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The progress is shown.
        /// </summary>
        public bool Visibled
        {
            get => _visibled;
            set { _visibled = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Current value, from 0 to <see cref="MaxValue"/>.
        /// </summary>
        public int Value
        {
            get => _value;
            set { _value = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Value at which the work is done.
        /// </summary>
        public int MaxValue
        {
            get => _maxValue;
            set { _maxValue = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Starts over: a new text and maximum, and the value back at 0.
        /// </summary>
        public void Reset(string text, int maxValue)
        {
            Text = text;
            MaxValue = maxValue;
            Value = 0;
        }

        /// <summary>
        /// Sets the current value, kept within 0 and <see cref="MaxValue"/>.
        /// </summary>
        public void Report(int value)
        {
            Value = Math.Max(0, Math.Min(value, MaxValue));
        }

        /// <summary>
        /// Advances the value by one step.
        /// </summary>
        public void Report()
        {
            Report(Value + 1);
        }
    }
}

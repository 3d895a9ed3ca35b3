using System.Globalization;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// Edits the time of the input filter of the device: the value is taken into the model only when
    /// it fits a byte of milliseconds, as the device is sent it.
    /// </summary>
    internal sealed class InputFilterPresenter
    {
        private readonly InputFilterModel _model;

        public InputFilterPresenter(InputFilterModel model)
        {
            _model = model;
            ValueTime = model.ValueTime;
        }

        /// <summary>The filter time being edited, in milliseconds.</summary>
        public string ValueTime { get; set; }

        public string Caption => Resources.Time_filtering;

        public InputFilterModel Model => _model;

        public ValidationResult Validate()
        {
            return byte.TryParse(ValueTime, NumberStyles.None, CultureInfo.InvariantCulture, out _)
                ? ValidationResult.Success
                : new ValidationResult(false, string.Format(Owen.ExternalInterfaces.Properties.Resources.RangeError, byte.MinValue, byte.MaxValue));
        }

        /// <summary>Takes the edited time into the model when it is valid; otherwise the error says why not.</summary>
        public void UpdateModel(out string error)
        {
            var result = Validate();
            error = result.IsSuccessful ? string.Empty : result.Message;
            if (result.IsSuccessful && ValueTime != _model.ValueTime)
            {
                _model.ValueTime = ValueTime;
            }
        }
    }
}

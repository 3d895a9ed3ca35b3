using System;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// Edits the filter time of the discrete inputs: the text is checked against the byte range
    /// the device takes and reaches the model only when it is committed.
    /// </summary>
    internal sealed class InputFilterPresenter
    {
        private const int MaxValueTime = byte.MaxValue;

        public InputFilterPresenter(InputFilterModel model)
        {
            Model = model ?? throw new ArgumentNullException(nameof(model));
            ValueTime = model.ValueTime;
        }

        public InputFilterModel Model { get; }

        /// <summary>
        /// The filter time being edited, in milliseconds.
        /// </summary>
        public string ValueTime { get; set; }

        public ValidationResult Validate()
        {
            return byte.TryParse(ValueTime, out _)
                ? ValidationResult.Success
                : new ValidationResult(false, string.Format(Resources.ValueRangeString, 0, MaxValueTime));
        }

        /// <summary>
        /// Only a changed value is written, so the model is not marked modified for nothing.
        /// </summary>
        public void Commit()
        {
            if (!string.Equals(ValueTime, Model.ValueTime, StringComparison.Ordinal))
            {
                Model.ValueTime = ValueTime;
            }
        }

        /// <summary>
        /// Drops the edit and shows the model's value again.
        /// </summary>
        public void Reload()
        {
            ValueTime = Model.ValueTime;
        }
    }
}

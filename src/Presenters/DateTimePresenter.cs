using System;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// The device settings page of the real-time clock: the date and time and the clock correction,
    /// both kept with the project. Neither is written to the device: the date and time is its
    /// read-only clock parameter, which a write skips, and the correction has no parameter. Values
    /// read from the device reach the model through its parameter converters.
    /// </summary>
    internal sealed class DateTimePresenter : INodeContainer
    {
        private readonly DateTimeModel _model;
        private readonly Panel _content;
        private readonly Label _title;
        private readonly NDateTimePicker _dateTimePicker;
        private readonly NNumericUpDown _correctionBox;
        private TreeNodeEx _treeNode;

        public DateTimePresenter(DateTimeModel model, Device device, DeviceDescription deviceDescription)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            _title = new Label { Text = $"{Resources.String638}: {deviceDescription?.Name}", AutoSize = true, Padding = new Padding(4) };
            _dateTimePicker = new NDateTimePicker { Left = 12, Top = 12, Width = 200, Format = DateTimePickerFormat.Custom, CustomFormat = "dd.MM.yyyy HH:mm:ss" };
            _correctionBox = new NNumericUpDown { Left = 12, Top = 44, Width = 120, DecimalPlaces = 2, Minimum = -1000, Maximum = 1000 };
            _content = new Panel();
            _content.Controls.Add(_dateTimePicker);
            _content.Controls.Add(_correctionBox);
            ShowModel();

            _dateTimePicker.ValueChanged += (s, e) => _model.DateTime = _dateTimePicker.Value;
            _correctionBox.ValueChanged += (s, e) => _model.Correction = (float)_correctionBox.Value;
        }

        public Control TopControl => _title;

        public Control Content => _content;

        public NTreeNode GetTreeNode()
        {
            return _treeNode ??= new TreeNodeEx(this) { Text = Resources.String638 };
        }

        public IModelInfo GetModelInfo()
        {
            return _model;
        }

        /// <summary>
        /// The node text is a fixed resource, so there is nothing to refresh.
        /// </summary>
        public void UpdateTreeNodeText()
        {
        }

        /// <summary>
        /// Every converter of the last parameters read from the device updates the model; the
        /// errors of all of them are joined.
        /// </summary>
        public void UpdateModelFromParameters(out string error)
        {
            var errors = (_model.ParameterValueConverters ?? Enumerable.Empty<ParameterValueBaseConverter>())
                .Select(converter => converter.UpdateModel(out var converterError) ? null : converterError)
                .Where(item => !string.IsNullOrEmpty(item))
                .ToList();
            error = string.Join(Environment.NewLine, errors);
            ShowModel();
        }

        public ValidationResult ValidateData()
        {
            return ValidationResult.Success;
        }

        public void Dispose()
        {
            _treeNode?.Dispose();
            _title.Dispose();
            _content.Dispose();
        }

        private void ShowModel()
        {
            // The picker cannot show dates outside its own range.
            var dateTime = _model.DateTime;
            if (dateTime >= _dateTimePicker.MinDate && dateTime <= _dateTimePicker.MaxDate)
            {
                _dateTimePicker.Value = dateTime;
            }
            _correctionBox.Value = Math.Max(_correctionBox.Minimum, Math.Min(_correctionBox.Maximum, (decimal)_model.Correction));
        }
    }
}

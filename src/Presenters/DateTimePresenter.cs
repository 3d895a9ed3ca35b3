using System;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// Страница часов реального времени в настройках устройства: дата и время и коррекция хода часов. Дату и время можно
    /// прочитать из подключённого устройства; в модель значения попадают при <see cref="UpdateModelFromParameters"/>.
    /// </summary>
    internal sealed class DateTimePresenter : INodeContainer
    {
        private readonly DateTimeModel _model;
        private readonly Device _device;
        private readonly DeviceDescription _deviceDescription;
        private readonly TreeNodeEx _treeNode;
        private readonly FlowLayoutPanel _content;
        private readonly DateTimePicker _dateTimePicker;
        private readonly NumericUpDown _correction;
        private bool _disposed;

        public DateTimePresenter(DateTimeModel model, Device device, DeviceDescription deviceDescription)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _device = device;
            _deviceDescription = deviceDescription;
            _treeNode = new TreeNodeEx(this, new NCommand[] { }) { Text = Resources.String638 };

            _dateTimePicker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = Resources.String204, Width = 200, Value = model.DateTime < DateTimePicker.MinimumDateTime ? DateTime.Now : model.DateTime };
            _correction = new NumericUpDown { Minimum = decimal.MinValue, Maximum = decimal.MaxValue, DecimalPlaces = 2, Value = (decimal)model.Correction };
            var read = new Button { Text = Resources.ReadDateAndTime, AutoSize = true };
            read.Click += async (_, _) =>
            {
                read.Enabled = false;
                try
                {
                    var container = new TimeContainerFactory(_deviceDescription, new DescriptionItemFileRepository()).CreateTimeContainer();
                    _dateTimePicker.Value = (await _device.ReadDateTimeAsync(container)).Date;
                }
                catch (Exception exception)
                {
                    MessageBoxEx.Show(exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, _content);
                }
                finally
                {
                    read.Enabled = true;
                }
            };
            _content = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Fill, Padding = new Padding(8) };
            _content.Controls.AddRange(new Control[] { _dateTimePicker, _correction, read });
        }

        public Control TopControl => null;

        public Control Content => _content;

        public NTreeNode GetTreeNode() => _treeNode;

        public IModelInfo GetModelInfo() => _model;

        /// <summary>
        /// Название узла постоянно, обновлять нечего.
        /// </summary>
        public void UpdateTreeNodeText()
        {
        }

        public void UpdateModelFromParameters(out string error)
        {
            error = string.Empty;
            _model.DateTime = _dateTimePicker.Value;
            _model.Correction = (float)_correction.Value;
        }

        public ValidationResult ValidateData() => ValidationResult.Success;

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _treeNode.Dispose();
            _content.Dispose();
            _disposed = true;
        }
    }
}

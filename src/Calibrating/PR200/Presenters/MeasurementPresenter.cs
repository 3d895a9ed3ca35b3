/*
 * Polls the device for live analog-input readings and shows them in a grid, one row per channel.
 * InitializeTable builds the rows, and StartPolling arms a one-shot timer. The timer's callback
 * reads every channel on a pool thread and posts the values to the UI context captured at
 * construction. It then re-arms itself 500 ms later, so reads never overlap. Dispose stops the
 * cycle: the re-arm call then throws ObjectDisposedException, which is swallowed, and pending UI
 * updates return early.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Properties;
using System.Windows.Forms;
using Task = System.Threading.Tasks.Task;
using System.Reflection;

namespace ProgramRelayFBD.Calibrating.PR200.Presenters
{
    public sealed class MeasurementPresenter : IDisposable
    {
        private readonly AnalogInputsModel _model;
        private readonly Device _device;
        /// <summary>
        /// Static, so every instance shares it. StartPolling replaces it, and Dispose on any
        /// instance stops the current one.
        /// </summary>
        private static System.Threading.Timer _timer;
        private bool _disposed;
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public MeasurementPresenter(AnalogInputsModel analogInputsModel, Device device)
        {
            _model = analogInputsModel;
            _device = device;
        }

        internal void StartPolling(DataGridView dataGrid)
        {
            _disposed = false;
            // Created disarmed, then started at once with an infinite period, so each later tick
            // is scheduled by the previous ReadValues.
            _timer = new System.Threading.Timer(ReadValues, dataGrid, Timeout.Infinite, Timeout.Infinite);
            _timer.Change(0, Timeout.Infinite);


        }


        internal string GetTypeSensorName()
        {
            // Uses the enum member name to find its MyDescriptionAttribute, and falls back to the
            // plain name when the member has none.
            string sensorType =  Enum.GetName(typeof(EnumTypeSensor), _model.TypeSensor);
            MyDescriptionAttribute attribute = (MyDescriptionAttribute)Attribute.GetCustomAttribute(
                typeof(EnumTypeSensor).GetField(sensorType), typeof(MyDescriptionAttribute));
            return attribute == null ? sensorType : attribute.Description;
        }


        internal void InitializeTable(DataGridView dataGrid)
        {
            int[] channels;
            if (_model.WriteAllChannels)
            {
                int count = _model.GetDeviceDescription().GetAnalogInputCount();
                channels = new int[count];

                for (int j = 0; j < count; j++)
                {
                    channels[j] = j;
                }
            }
            else
            {
                channels = _model.Channels;
            }
            // Rows are rebuilt in the same channel order that ReadValues uses, so grid row j
            // belongs to channels[j]. This holds only while WriteAllChannels and Channels stay
            // unchanged between the two calls.
            DataGridViewRowCollection rows = dataGrid.Rows;
            rows.Clear();
            string sensorType = GetTypeSensorName();
            foreach(int channelNumber in channels)

            {
                rows.Add();
                // Channel numbers are shown one-based.
                rows[dataGrid.RowCount - 1].Cells["ChannelNumberColumn"].Value = channelNumber + 1;
                rows[dataGrid.RowCount - 1].Cells["SensorTypeColumn"].Value = sensorType;
            }
        }

        private void ReadValues(object state)
        {
            int[] channels;
            if (_model.WriteAllChannels)
            {
                int count = _model.GetDeviceDescription().GetAnalogInputCount();
                channels = new int[count];

                for (int j = 0; j < count; j++)
                {
                    channels[j] = j;
                }
            }
            else
            {
                channels =_model.Channels;
            }
            int channelCount = channels.Length;
            double[] values = new double[channelCount];
            try
            {
                for (int j = 0; j < channelCount; j++)
                {

                    // Reads index channels[j] directly, without the sensor-type base offset that
                    // ReadRawValue adds.
                    Parameter parameter = new Parameter("A.inn", typeof (float), channels[j]);
                    if (!_device.ReadParameter(parameter))
                    {
                        throw new InvalidOperationException(Resources.String394);
                    }

                    double result;
                    // double.TryParse without a culture argument uses the current culture.
                    if (!double.TryParse(parameter.Value, out result))
                    {
                        throw new InvalidOperationException(Resources.String395);
                    }
                    values[j] = result;
                }
            }
            catch (InvalidOperationException)
            {
                // A failed read stops polling on the UI thread, and values not yet read stay 0.
                _context.Post(a => Dispose(), null);
            }
            _context.Post(
                a =>
                    {
                        // Skips the grid update once the presenter is disposed.
                        if (_disposed)
                        {
                            return;
                        }
                        var dataGrid = state as DataGridView;
                        if (dataGrid == null)
                        {
                            throw new InvalidCastException(Resources.String671);
                        }
                        for (int j = 0; j < channelCount; j++)
                        {
                            dataGrid.Rows[j].Cells["MeasurementColumn"].Value = values[j];
                        }
                    }, null);

            try
            {
                // Re-arms the timer for one more read 500 ms after this one finished. After
                // Dispose this throws ObjectDisposedException, which ends the cycle quietly.
                _timer.Change(500, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            
        }

        #region IDisposable members

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            if (_timer != null)
            {
                _timer.Dispose();
            }
            _disposed = true;
 
        }
        #endregion

        internal void RestoreAfterMeasurement(Device device)
        {
            // Passes this presenter's model to CalibrCoefPresenter together with the given device.
            CalibrCoefPresenter.RestoreAfterMeasurement(device, _model);
        }
    }
}

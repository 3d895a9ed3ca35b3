/*
 * Runs one measurement step of analog-input calibration at the point given by the
 * MeasurementPointType passed in. PerformMeasurement starts a background task that writes the
 * model's time filter to the selected channels. The task then waits five filter time constants
 * while posting a countdown to the dialog, and reads one raw value per channel into the model's
 * RawValues. Results, errors and cancellation are handled through the SynchronizationContext
 * captured at construction, which writes back the device's saved time filters and finishes the
 * wizard. A manual-reset event carries the stop request and stays set until ResetCancelEvent
 * clears it.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Properties;
using Task = System.Threading.Tasks.Task;

namespace ProgramRelayFBD.Calibrating.PR200.Presenters
{
    public sealed class InputsCalibrationPresenter : IInputsCalibrationPresenter, IDisposable
    {
        #region fields

        /// <summary>
        /// Signalled by SetStopSignal and polled with a zero timeout between waits and reads.
        /// Cancellation therefore takes effect at the next check rather than interrupting a device
        /// call.
        /// </summary>
        private readonly ManualResetEvent _signalStop;
        private readonly AnalogInputsModel _model;
        private readonly Device _device;
        /// <summary>
        /// Selects both the target signal shown to the operator and the RawValues column that
        /// ReadRawValue writes.
        /// </summary>
        private readonly MeasurementPointType _valueType;
        private bool _disposed;
        /// <summary>
        /// Captured when the presenter is built, so it must be constructed on the UI thread for the
        /// posted dialog updates and message boxes to run there.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        #endregion


        #region constructor

        public InputsCalibrationPresenter(AnalogInputsModel model, Device device, MeasurementPointType valueType)
        {
            _model = model;
            _device = device;
            _valueType = valueType;
            _signalStop = new ManualResetEvent(false);
        }

        #endregion


        #region private methods

        public string GetDisplayedText()
        {
            double measuredSignal;
            // Any point type other than the three listed shows the maximum signal.
            switch (_valueType)
            {
                case MeasurementPointType.Minimum:
                    measuredSignal = _model.MinSignal;
                    break;
                case MeasurementPointType.Middle:
                    measuredSignal = _model.MidSignal;
                    break;
                case MeasurementPointType.Maximum:
                    measuredSignal = _model.MaxSignal;
                    break;
                default:
                    measuredSignal = _model.MaxSignal;
                    break;
            }
            // Stays empty for a sensor type not handled below, so the text then carries no signal
            // value.
            string measuringUnit = String.Empty;

            switch (_model.TypeSensor)
            {
                case EnumTypeSensor.Current:
                    measuringUnit = String.Format("{0} {1:F3} {2}", Resources.String372, measuredSignal,
                                                  Resources.String373);
                    break;
                case EnumTypeSensor.Voltage:
                    measuringUnit = String.Format("{0} {1:F3} {2}", Resources.String374, measuredSignal,
                                                  Resources.String375);
                    break;
                case EnumTypeSensor.Resistance:
                    measuringUnit = String.Format("{0} {1:F3} {2}", Resources.String594, measuredSignal,
                                                  Resources.String595);
                    break;
            }

            // Several channels get a generic wording, while a single channel is named with its
            // one-based number in bold, read from element 0. Channels must therefore hold at least
            // one entry; for example, Channels = {2} shows №3.
            var channelsDescription = _model.TypeSensor == EnumTypeSensor.Resistance
                                          ? string.Format(Resources.String600,
                                                          _model.Channels.Length > 1
                                                              ? Resources.String601
                                                              : Resources.String602 + " <b>№" +
                                                                (_model.Channels[0] + 1) + "</b>", measuringUnit)
                                          : string.Format(Resources.String384,
                                                          _model.Channels.Length > 1
                                                              ? Resources.String385
                                                              : Resources.String386 + " <b>№" +
                                                                (_model.Channels[0] + 1) +
                                                                "</b>", measuringUnit);

            return string.Format(Resources.String307, channelsDescription);
        }

        private void ReadRawValue()
        {
            // Parameters are addressed as base index plus channel, so the sensor type decides
            // which block of device parameters is read; see GetAnalogInputParameterBaseIndex.
            int baseIndex = _model.GetAnalogInputParameterBaseIndex();
            foreach (var channel in _model.Channels)
            {
                // A stop request ends the loop early, and channels not yet read keep their
                // previous RawValues.
                if (_signalStop.WaitOne(0, false))
                {
                    break;
                }
                var parameter = new Parameter("A.inn", typeof (float), baseIndex + channel);
                if (!_device.ReadParameter(parameter))
                {
                    // Failures throw InvalidOperationException, which the task in
                    // PerformMeasurement catches to report the message and restore the device.
                    throw new InvalidOperationException(Resources.String394);
                }

                float measurement;
                // float.TryParse without a culture argument uses the current culture, the same
                // culture WriteTimeFilter uses for formatting.
                if (!float.TryParse(parameter.Value, out measurement))
                {
                    throw new InvalidOperationException(Resources.String395);
                }
                // Each measurement point has its own column, so the Minimum, Middle and Maximum
                // readings of one channel do not overwrite each other.
                _model.RawValues[channel, (int) _valueType] = measurement;
            }
        }

        private void WaitEndingMeasure(NTaskDialog dlg)
        {
            // Waits five time constants, counted in milliseconds. Worked example: TimeFilter 2
            // gives 10000, and because the loop runs while waiting is at least zero it shows 10,
            // 9, ... 0 seconds over eleven one-second sleeps. A TimeFilter of 0 still sleeps once.
            double waiting = _model.TimeFilter * 5 * 1000;
            while (waiting >= 0)
            {
                // Copied into a local so each posted lambda shows the value from its own pass
                // rather than a later value of waiting.
                double waitTime = waiting;
                _context.Post(
                    a =>
                    ((NImageAndTextItem) dlg.Content).Text =
                    string.Format("{1} {0} {2}.", (int) (waitTime / 1000), Resources.String392, Resources.String129),
                    null);
                Thread.Sleep(1000);
                // Checked after the sleep, so a stop takes effect within about a second.
                if (_signalStop.WaitOne(0, false))
                {
                    break;
                }
                waiting -= 1000;
            }
        }

        #endregion


        #region IInputsCalibrationPresenter members

        public Task PerformMeasurement(IWizard wizard, NTaskDialog dlg, Device device)
        {
            // The steps run in order: the filter is written to the device before the wait, and the
            // readings are taken after it.
            Task firstTask = new Task(
                () =>
                    {
                        try
                        {
                            WriteTimeFilter(device, _model.TimeFilter);
                            WaitEndingMeasure(dlg);
                            ReadRawValue();
                        }
                        catch (InvalidOperationException ex)
                        {
                            // The error is reported and the device restored right here; the
                            // task then completes normally so the continuation only closes the dialog.
                            _context.Post(a =>
                                              {
                                                  MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle,
                                                                    MessageBoxButtons.OK,
                                                                    OwenSystemImages.Exclamation, wizard.Window);

                                                  try
                                                  {
                                                      RestoreDeviceParameters(device, false);
                                                  }
                                                  catch (InvalidOperationException restoreException)
                                                  {
                                                      MessageBoxEx.Show(restoreException.Message, Brand.Current.AppTitle,
                                                                        MessageBoxButtons.OK,
                                                                        OwenSystemImages.Exclamation, wizard.Window);
                                                  }
                                                  finally
                                                  {
                                                      wizard.Finish(null);
                                                  }
                                              }, null);
                            // Not rethrown, so the continuation does not show the message or
                            // restore a second time.
                            return;
                        }
                    });

            // Runs however the first task ends. t.Exception is set only for exception types other
            // than InvalidOperationException, because that type is caught inside the task. The
            // stop flag is read on the UI thread when the posted work runs.
            Task continuation = firstTask.ContinueWith(
                t =>
                    {
                        string error = null;
                        if (t.Exception != null)
                        {
                            error = t.Exception.Message;
                        }

                        _context.Post(a =>
                                          {
                                              bool canceled = _signalStop.WaitOne(0, false);
                                              if (!String.IsNullOrEmpty(error))
                                              {
                                                  MessageBoxEx.Show(error, Brand.Current.AppTitle, MessageBoxButtons.OK,
                                                                    OwenSystemImages.Exclamation, wizard.Window);

                                                  try
                                                  {
                                                      RestoreDeviceParameters(device, false);
                                                  }
                                                  catch (InvalidOperationException restoreException)
                                                  {
                                                      MessageBoxEx.Show(restoreException.Message, Brand.Current.AppTitle,
                                                                        MessageBoxButtons.OK,
                                                                        OwenSystemImages.Exclamation, wizard.Window);
                                                  }
                                                  finally
                                                  {
                                                      wizard.Finish(null);
                                                  }
                                              }

                                              // The dialog's first user button is pressed in every
                                              // outcome, after any error handling above.
                                              dlg.UserButtons[0].PerformClick();

                                              // A cancelled run shows the cancellation notice,
                                              // restores the saved time filters and finishes the
                                              // wizard.
                                              if (canceled)
                                              {
                                                  MessageBoxEx.Show(Resources.String310, Brand.Current.AppTitle,
                                                                    MessageBoxButtons.OK,
                                                                    OwenSystemImages.Information, wizard.Window);
                                                  try
                                                  {
                                                      RestoreDeviceParameters(device, false);
                                                  }
                                                  catch (InvalidOperationException restoreException)
                                                  {
                                                      MessageBoxEx.Show(restoreException.Message, Brand.Current.AppTitle,
                                                                        MessageBoxButtons.OK,
                                                                        OwenSystemImages.Exclamation, wizard.Window);
                                                  }
                                                  finally
                                                  {
                                                      wizard.Finish(null);
                                                  }
                                              }
                                          }, null);
                    });
            // The task is started before the dialog is shown with the wizard window as its owner.
            // The continuation is returned so callers can wait for the whole step.
            firstTask.Start();

            dlg.Show(wizard.Window);

            return continuation;
        }

        public void ResetTimeFilter()
        {
            // Writes 0 as the time filter to every selected channel, through the device given to
            // the constructor.
            WriteTimeFilter(_device, 0.0);
        }

        public void WriteTimeFilter(Device device, double timeFilter)
        {
            // The "f.tau" group is indexed by input number, so channel n uses entry n, and a
            // channel number outside the group throws IndexOutOfRangeException.
            var timeFilterParameter = _model.GetParameterDictionary()["f.tau"];
            int[] channels = _model.Channels;
            // Formatted with the current culture, the same culture float.TryParse uses when
            // reading.
            string value = timeFilter.ToString(CultureInfo.CurrentCulture);
            for (int j = 0; j < channels.Length; j++)
            {
                var parameter = timeFilterParameter[channels[j]];
                parameter.Value = value;
                // The first failed write throws, so channels after it keep their old filter.
                if (!device.WriteParameter(parameter))
                {
                    throw new InvalidOperationException(
                        string.Format("{2} <b>\"{0}\"</b>.<br/><br/><font color='red'><b>{1}</b></font><br/><br/>{3}",
                                      parameter.Description, parameter.Error,
                                      Resources.String388, Resources.String498));
                }
            }
        }

        /// <summary>
        /// Writes each saved DeviceTimeFilter value back to the input with the same number,
        /// covering every input of the device rather than only the selected channels. The first
        /// failed write throws an InvalidOperationException carrying the parameter's description
        /// and error, and later inputs are left unwritten.
        /// </summary>
        public void RestoreDeviceParameters(Device device, bool isCanceled)
        {
            var timeFilterParameter = _model.GetParameterDictionary()["f.tau"];
            double[] oldTime = _model.DeviceTimeFilter;
            for (int j = 0; j < oldTime.Length; j++)
            {
                var parameter = timeFilterParameter[j];
                parameter.Value = oldTime[j].ToString(CultureInfo.CurrentCulture);

                if (!device.WriteParameter(parameter))
                {
                    throw new
                        InvalidOperationException(
                        string.Format("{2} <b>\"{0}\"</b>.<br/><br/><font color='red'><b>{1}</b></font><br/><br/>{3}",
                                      parameter.Description, parameter.Error,
                                      Resources.String388, Resources.String498));
                }
            }
        }

        public void SetStopSignal()
        {
            _signalStop.Set();
        }

        /// <summary>
        /// Must be called before a new measurement that follows a stop. A ManualResetEvent stays
        /// signalled until it is reset, so otherwise the next run would end at its first check.
        /// </summary>
        public void ResetCancelEvent()
        {
            _signalStop.Reset();
        }

        #endregion


        #region IDisposable members

        public void Dispose()
        {
            // Calls after the first do nothing.
            if (_disposed)
            {
                return;
            }
            if (_signalStop != null)
            {
                _signalStop.Dispose();
            }
            _disposed = true;
        }

        #endregion
    }
}

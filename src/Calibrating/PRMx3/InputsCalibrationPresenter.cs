/*
 * Runs the calibration of the selected analog inputs for one measurement point and builds the
 * prompt text for it. PerformMeasurement starts MeasureAsync and shows the dialog. When the task
 * ends, it posts a click of the dialog's first user button to the captured synchronization
 * context. MeasureAsync saves each channel's AdC.B coefficient, zeroes AdC.A and AdC.C, waits a
 * filter-dependent time, reads the raw input and writes a new AdC.B, then waits again and checks
 * every channel against the threshold. On any exception it writes the saved coefficients back and
 * rethrows. SetStopSignal cancels the shared token source that the waits and raw reads check, and
 * ResetCancelEvent replaces it for the next run.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;
using Owen.ExternalInterfaces;
using Owen.General;
using ProgramRelayFBD.Calibrating.PR200;
using ProgramRelayFbd.Messages;
using Resources = ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.Calibrating.PRMx3
{
    /// <summary>
    ///     Модель калибровки аналоговых входов устройства
    /// </summary>
    public sealed class InputsCalibrationPresenter : BaseCalibrationPresenter, IInputsCalibrationPresenter, IDisposable
    {
        private readonly PrmAnalogInputsModel _model;
        private readonly Device _device;
        private readonly MeasurementPointType _valueType;
        private readonly IPrmInputsAgentFactory _managersFactory;

        public InputsCalibrationPresenter(
            PrmAnalogInputsModel model,
            Device device,
            MeasurementPointType valueType, IPrmInputsAgentFactory managersFactory)
        {
            _model = model;
            _device = device;
            _valueType = valueType;
            _managersFactory = managersFactory;
        }

        /// <summary>
        ///     Получить текст для отображения
        /// </summary>
        /// <returns>текст сообщения</returns>
        public string GetDisplayedText()
        {
            // Picks the model value for this page's measurement point; any other point type falls
            // back to MaxSignal. The value is shown with three decimals.
            var value = _valueType == MeasurementPointType.Minimum ? _model.MinSignal :
                _valueType == MeasurementPointType.Middle ? _model.MidSignal :
                _valueType == MeasurementPointType.Maximum ? _model.MaxSignal : _model.MaxSignal;
            switch (_model.TypeSensor)
            {
                case EnumTypeSensor.Current:
                {
                    var point = $"{Resources.String372} {value:F3} {Resources.CurrentUnit}";
                    return string.Format(Resources.String307,
                        string.Format(Resources.String384, 
                            _model.Channels.Length > 1
                                ? Resources.String385
                                : $"{Resources.String386} <b>{Resources.NumberSign} {_model.Channels[0] + 1}</b>", point));
                }
                case EnumTypeSensor.Resistance:
                {
                    // Resistance has its own resource strings, while current and voltage share
                    // String384, String385 and String386.
                    var point = $"{Resources.String594} {value:F3} {Resources.String595}";
                    return string.Format(Resources.String307,
                        string.Format(Resources.String600, 
                            _model.Channels.Length > 1
                                ? Resources.String601
                                : $"{Resources.String602} <b>{Resources.NumberSign} {_model.Channels[0] + 1}</b>", point));
                }
                case EnumTypeSensor.Voltage:
                {
                    var point = $"{Resources.String374} {value:F3} {Resources.String375}";
                    return string.Format(Resources.String307,
                        string.Format(Resources.String384, 
                            _model.Channels.Length > 1
                                ? Resources.String385
                                : $"{Resources.String386} <b>{Resources.NumberSign} {_model.Channels[0] + 1}</b>", point));
                }
                default:
                    throw new NotSupportedException(_model.TypeSensor.ToDisplayName());
            }
        }

        /// <summary>
        /// Cancellation is checked before each device read. A failed read throws with String394 and
        /// unparsable text with String395. The float is parsed with the current culture.
        /// </summary>
        private float ReadRawValue(Parameter aInn)
        {
            if (_cancellationTokenSource.IsCancellationRequested)
                throw new OperationCanceledException();
            if (!_device.ReadParameter(aInn))
                throw new InvalidOperationException(Resources.String394);
            if (!float.TryParse(aInn.Value, out var res))
                throw new InvalidOperationException(Resources.String395);
            return res;
        }

        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        
        /// <summary>
        /// Each pass posts the remaining seconds to the dialog, waits through Delay(1000) and
        /// subtracts 1000, looping while waitTime is not negative. For example, 3000 gives four
        /// passes showing 3, 2, 1 and 0. The delay ignores the token, so a stop request is noticed
        /// only after the running delay ends.
        /// </summary>
        private async Task WaitEndingMeasure(NTaskDialog dlg, string nameOperation, double waitTime, SynchronizationContext context)
        {
            while (waitTime >= 0)
            {
                // Copied per pass so each posted lambda shows that pass's value, not a later one.
                var time = waitTime;
                context.Post(o =>
                    ((NImageAndTextItem)dlg.Content).Text =
                        $"{nameOperation} {(int) (time / 1000)} {Resources.String129}.", dlg);
                await new TaskCompletionSource<bool>().Delay(1000, CancellationToken.None).ConfigureAwait(false);
                if (_cancellationTokenSource.IsCancellationRequested)
                    throw new OperationCanceledException();
                waitTime -= 1000;
            }
        }
        internal void OnPageDisposed()
        {
        }
        private async Task MeasureAsync(NTaskDialog dlg, SynchronizationContext context)
        {
            // Managers are looked up by channel number and supply the device indexes for that
            // channel.
            var managers = _managersFactory.CreateManagers(_model);

            var aInn = new Parameter("A.inn", typeof(float));
            var adcB = new Parameter("AdC.B", typeof(float));

            var channels = _model.Channels;
            // ToArray reads every old AdC.B at once, before anything is written, in channel order
            // so the catch block can restore by position. A failed read here throws before the try
            // block, when nothing has been changed yet.
            var oldKoefs = channels.Select(a => {
                adcB.SetIndex(managers[a].CoefficientIndex);
                if (!_device.ReadParameter(adcB))
                    throw new InvalidOperationException();
                return adcB.Value;
            }).ToArray();

            // Only for current sensors: the additional resistance is written to each channel's
            // resistance index on a worker thread before measuring.
            if (_model.TypeSensor == EnumTypeSensor.Current)
            {
                var aRes = new Parameter("a.res", typeof(float));
                await Task.Factory.StartNew(() => {
                    foreach (var i in channels)
                    {
                        aInn.SetIndex(managers[i].AdditionalResistanceIndex);
                        aInn.Value = _model.AdditionalResistanseValue.ToString(CultureInfo.CurrentCulture);
                        _device.WriteParameter(aInn);
                    }
                }).ConfigureAwait(false);
            }

            // The measurement period is read once, through the first manager, and used to time the
            // waits for every channel.
            var managerFirst = managers.First().Value;

            var measurmentPeriod = new Parameter("A.inn", typeof(float), managerFirst.MeasurmentPeriodIndex);
            if (!await Task.Factory.StartNew(() => _device.ReadParameter(measurmentPeriod))
                .ConfigureAwait(false))
                throw new ArgumentException("A.inn");
            // CalibrationTimeout's result is multiplied by 1000 to give the milliseconds that
            // WaitEndingMeasure counts down.
            var time = managerFirst.CalibrationTimeout(_model.TimeFilter,
                Convert.ToDouble(measurmentPeriod.Value)) * 1000;
            try
            {
                // One AdC.A and one AdC.C parameter, both set to "0", are re-pointed at each
                // channel's coefficient index and written again.
                var adcA = new Parameter("AdC.A", typeof(float)) {Value = "0"};
                var adcC = new Parameter("AdC.C", typeof(float)) {Value = "0"};
                foreach (var channel in channels)
                {
                    var manager = managers[channel];

                    var index = manager.CoefficientIndex;
                    adcA.SetIndex(index);
                    // A failed write throws into the catch below, which restores the saved AdC.B
                    // values.
                    WriteParameter(adcA, _device);
                    adcC.SetIndex(index);
                    WriteParameter(adcC, _device);

                    adcB.SetIndex(index);
                    aInn.SetIndex(manager.AnalogInputIndex);
                    
                    // Every channel gets its own full wait, so the first part lasts about the
                    // channel count times the timeout.
                    await WaitEndingMeasure(dlg, Resources.String392, time, context).ConfigureAwait(false);
                    
                    var rawMinValue = ReadRawValue(aInn);

                    // The new coefficient comes from the raw reading and the model's MaxSignal;
                    // only its PointB is written back as AdC.B.
                    var resultKoef = manager.CoefficientCalculation(
                        new CalibrationValueGroup(rawMinValue, 0, 0),
                        new CalibrationValueGroup(_model.MaxSignal, 0, 0));

                    adcB.Value = resultKoef.PointB.ToString(CultureInfo.CurrentCulture);
                    WriteParameter(adcB, _device);
                }

                await WaitEndingMeasure(dlg, Resources.SecondPartCalibration, time, context).ConfigureAwait(false);

                // True as soon as any channel misses the threshold; later channels are not read.
                // That case throws CalibrationIsNotMade, and the catch rolls back every channel.
                bool succes = channels
                    .Any(item =>
                    {
                        var manager = managers[item];
                        aInn.SetIndex(manager.MeasurementIndex);
                        var measurenValue = ReadRawValue(aInn);
                        return !manager.IsCalibrationThresholdPass(measurenValue, _model.MaxSignal);
                    });
                if (succes)
                    throw new InvalidOperationException(Resources.CalibrationIsNotMade);
                // Writes dEb as "0" only after every channel has passed.
                RestoreDeviceParameters(_device, false);
            }
            catch (Exception)
            {
                // Also runs on cancellation and on the not-calibrated result. It writes each saved
                // AdC.B back in the order it was read, then rethrows the original exception.
                for (var k = 0; k < channels.Length; k++)
                {
                    adcB.SetIndex(managers[channels[k]].CoefficientIndex);
                    adcB.Value = oldKoefs[k];
                    _device.WriteParameter(adcB);
                }
                throw;
            }
        }

        /// <summary>
        /// Shared by the countdown and ReadRawValue. SetStopSignal cancels it, and ResetCancelEvent
        /// swaps in a new one.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Осуществить калибровку. Действия калибровки зависят от вида сигнала
        /// </summary>
        /// <param name="wizard">окно мастера, который уходит в положительный результат</param>
        /// <param name="device">прибор</param>
        public Task PerformMeasurement(IWizard wizard, NTaskDialog dlg, Device device)
        {
            // Captured on the calling thread. The countdown text and the final button click are
            // posted back to it.
            var context = SynchronizationContext.Current;
            var task = MeasureAsync(dlg, context);
            task.ConfigureAwait(false);
            
            // The continuation runs whether the measurement succeeded, failed or was canceled, and
            // clicks the dialog's first user button.
            task.ContinueWith(t =>
            {
                context.Post(o => ((NButtonBaseElement)dlg.UserButtons[0]).PerformClick(), dlg);
            }).ConfigureAwait(false);
            // The dialog is shown after measuring has started. The returned task is the
            // measurement itself, so callers see its exception.
            dlg.Show(wizard.Window);
            return task;
        }

        public void ResetTimeFilter()
        {
        }

        /// <summary>
        /// Восстановить аварийное состояние выходов.
        /// </summary>
        public void RestoreDeviceParameters(Device device, bool isCanceled)
        {
            // "3" is written after a cancel and "0" otherwise. A rejected write throws
            // InvalidOperationException.
            var dEb =
                new Parameter("dEb", typeof(int), Resources.String150) {Value = isCanceled ? "3" : "0"};
            WriteParameter(dEb, device);
        }

        public void SetStopSignal()
        {
            // Takes effect at the next countdown check or raw read, not in the middle of a device
            // call.
            _cancellationTokenSource.Cancel();
        }
        public void ResetCancelEvent()
        {
            // After Dispose the old source is already disposed, so only a new one is created.
            if (!_disposed)
                _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
        }

        private bool _disposed=false;
        /// <summary>
        /// Repeated calls return early once _disposed is set.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;
            _cancellationTokenSource?.Dispose();
            _disposed = true;
        }
    }
}

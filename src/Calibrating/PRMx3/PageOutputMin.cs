/*
 * Wizard page for the low calibration point of one analog output channel. On activation it reads
 * the channel's current calibration coefficients from the device on a background task, drives the
 * output to the manager's CalibrationPointB value and waits the configured delay, while the
 * measured-value box is disabled and a loading animation runs. The user then types the measured
 * value, and StepForward passes the read coefficients and that value on through Tag. A read, parse
 * or write failure is shown in a message box and EEPROM storing is switched off through the
 * calibration agent, as it also is on cancel.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AQteck.MessageBox;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

namespace ProgramRelayFBD.Calibrating.PRMx3
{
    public partial class PageOutputMin : PageBaseDynamic
    {
        #region Fields

        /// <summary>
        /// Wraps textMinMeasure and validates the user's measured value; its value goes into Tag in
        /// StepForward.
        /// </summary>
        private ParameterViewModel _viewUserValue;
        private readonly Parameter _oldCoefA;
        private readonly Parameter _oldCoefB;
        private readonly PrmOutputsCalibrationManager _manager;
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;
        private readonly Device _device;
        private readonly AnalogOutputsAgent _calibrationAgent;
        /// <summary>
        /// Set only after SetOutputSignal finishes without error; StepForward refuses to advance
        /// while it is false, so the user cannot move on before the output has been driven.
        /// </summary>
        private bool _coefficientsReady;

        #endregion

        public override string Title => Properties.Resources.String370;

        /// <summary>
        /// Parameterless constructor only builds the controls; manager, device, agent and
        /// coefficient parameters stay unset.
        /// </summary>
        public PageOutputMin()
        {
            InitializeComponent();
        }

        public PageOutputMin(string name, PrmOutputsCalibrationManager prmOutputsCalibrationManager, Device device, AnalogOutputsAgent calibrationAgent)
            : this()
        {
            _manager = prmOutputsCalibrationManager;
            _device = device;
            _calibrationAgent = calibrationAgent;

            gifImage1.SetAnimationImage(Properties.Resources.Loading_16);

            labelChannel.Item.Text = name;

            _viewUserValue = new ParameterViewModel(textMinMeasure, Properties.Resources.String371, 0f);

            // Both coefficient parameters use the manager's coefficient index; they are read in
            // SetOutputSignal and handed on unchanged in Tag.
            _oldCoefA = new Parameter("dAc.A", typeof(float), _manager.CalibrationCoefficientIndex);
            _oldCoefB = new Parameter("dAc.B", typeof(float), _manager.CalibrationCoefficientIndex);
        }

        #region Implements PageBaseDynamic

        protected sealed override void Initialize()
        {
            base.Initialize();

            string outputType;
            string minimum;

            // The label shows the default PointMid value for the output type, formatted in the UI
            // culture, followed by the unit chosen below.
            var minimumString = _manager.Settings.OutputsCalibrationPointsDefaultValues(_manager.Type)
                .PointMid.ToString(CultureInfo.CurrentUICulture);

            switch (_manager.Type)
            {
                case CalibrationOutputType.Voltage:
                    outputType = Properties.Resources.String374;
                    minimum = minimumString + " " + Properties.Resources.String375;
                    break;

                case CalibrationOutputType.Current:
                    outputType = Properties.Resources.String372;
                    minimum = minimumString + " " + Properties.Resources.CurrentUnit;
                    break;

                // Any output type other than voltage or current has no text and stops
                // initialization with NotSupportedException.
                default:
                    {
                        throw new NotSupportedException(Properties.Resources.String320);
                    }
            }
            labelMinimum.Item.Text = string.Format(Properties.Resources.String311, outputType, minimum, 1);
        }

        public override void Activate()
        {
            base.Activate();

            // Each activation repeats the full read-and-drive cycle, including when the user comes
            // back to this page.
            SetOutputSignal(true);
        }

        private async void SetOutputSignal(bool reading)
        {
            // Cleared first so that StepForward is blocked and the text box stays disabled while
            // the device work runs.
            _coefficientsReady = false;
            textMinMeasure.Enabled = false;
            gifImage1.StartAnimation();

            string error = null;

            try
            {
                // Device calls run on a thread-pool task; the await resumes on the captured UI
                // context, so the finally block runs on the thread that owns the controls.
                await Task.Run(async () =>
                    {
                        var aOut = new Parameter("A.out", typeof(float), _manager.ChannelNumber);

                        // With reading false the coefficients are not read again, and the values
                        // already held in _oldCoefA and _oldCoefB are only parsed.
                        if (reading)
                        {
                            if (!_device.ReadParameter(_oldCoefA)
                                || !_device.ReadParameter(_oldCoefB))
                            {
                                throw new InvalidOperationException(Properties.Resources.String283);
                            }
                        }

                        // Parsing only checks that both values are numbers; tmpA and tmpB are not
                        // used further.
                        if (!float.TryParse(_oldCoefA.Value, out var tmpA)
                            || !float.TryParse(_oldCoefB.Value, out var tmpB))
                        {
                            throw new InvalidOperationException(Properties.Resources.String376);
                        }

                        // The output is set to CalibrationPointB, formatted in the UI culture, and
                        // after a successful write the task waits OutputDelay before the page is
                        // unlocked.
                        aOut.Value = _manager.Settings.CalibrationPointB.ToString(CultureInfo.CurrentUICulture);
                        if (!_device.WriteParameter(aOut))
                        {
                            throw new InvalidOperationException(Properties.Resources.String377);
                        }

                        await Task.Delay(_manager.Settings.OutputDelay);
                    });
            }
            catch (InvalidOperationException ex) { error = ex.Message; }
            catch (NotSupportedException ex) { error = ex.Message; }
            finally
            {
                // Runs whether or not the task failed, so the text box is enabled and the
                // animation stopped in every case.
                textMinMeasure.Enabled = true;
                textMinMeasure.Focus();
                gifImage1.StopAnimation();
            }

            // Only a run that produced no error message marks the coefficients as ready.
            _coefficientsReady = string.IsNullOrEmpty(error);
            if (!string.IsNullOrEmpty(error))
            {
                MessageBoxEx.Show(error, Brand.Current.AppTitle, MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation, this);

                try
                {
                    // On failure EEPROM storing is switched off; an exception from this is
                    // reported in a second message box instead of leaving the async void method.
                    ResetToDefaultValues();
                }
                catch (Exception ex)
                {
                    MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                        OwenSystemImages.Exclamation, this);
                }
            }
        }

        public override bool StepForward()
        {
            if (!_coefficientsReady)
                return false;
            if (!_viewUserValue.Validate())
                return false;

            // Tag carries, in this order, the two coefficient parameters and the measured value
            // for the page that follows.
            Tag = new object[]
            {
                _oldCoefA,
                _oldCoefB,
                _viewUserValue.Value
            };

            return base.StepForward();
        }

        public sealed override void OnCancel()
        {
            base.OnCancel();
            // Cancelling switches EEPROM storing off, as ResetToDefaultValues does after a
            // failure.
            _calibrationAgent.EnableEepromStore(false);
        }

        #endregion

        private void ResetToDefaultValues()
        {
            _calibrationAgent.EnableEepromStore(false);
        }
    }
}

/*
 * Builds the page sequence of the analog-input calibration wizard and handles the analog output
 * configuration held under the "pou" parameters. Every input page presenter is built over one
 * shared AnalogInputsModel, so values entered early carry through to the later steps. The page
 * order is setup, the minimum, middle and maximum measurements, the coefficients, a notice, a
 * measurement check and a closing notice. Devices that calibrate by channel adjustment get an
 * extra notice after setup. The output methods read or write the "pou" parameters and reboot the
 * device after a write. They also produce a minimum and maximum page for each output that is not
 * discrete.
 */
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Calibrating.PR200.Views;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.Calibrating.PR200.Presenters
{
    /// <summary>
    /// Выбор калибруемого элемента.
    /// </summary>
    public sealed class ElementSelectionPresenter : IElementSelectionPresenter
    {
        private readonly CalibratingDataModel _model;
        private readonly Device _device;
        private readonly List<IWizardPage> _pagesInputs;

        /// <inheritdoc />
        public string AdditionalInfo => string.Empty;

        /// <summary>
        ///   Инициализирует новый экземпляр класса <see cref="ElementSelectionPresenter"/>.
        /// </summary>
        /// <param name="model">Модель данных.</param>
        public ElementSelectionPresenter(CalibratingDataModel model, Device device)
        {
            _model = model;
            _device = device;
            // One model instance for all input presenters, so values entered on the setup page
            // reach the later steps.
            var analogInputsModel = new AnalogInputsModel(_model);
            var analogInputsPage = new AnalogInputsPage(new AnalogInputsPresenter(analogInputsModel, device), device);

            // For ChannelAdjust devices an extra notice is inserted at index 1, right after the
            // setup page, and the same flag is passed to the closing notice page.
            var isDeviceWithCha = model.GetDeviceDescription().TypeCalibration == TypeCalibration.ChannelAdjust;
            _pagesInputs = new List<IWizardPage>
            {
                analogInputsPage,
                new InputsCalibrationPage(
                    CreateInputsPresenter(analogInputsModel, _device, MeasurementPointType.Minimum), _device),
                new InputsCalibrationPage(
                    CreateInputsPresenter(analogInputsModel, _device, MeasurementPointType.Middle), _device),
                new InputsCalibrationPage(
                    CreateInputsPresenter(analogInputsModel, _device, MeasurementPointType.Maximum), _device),
                new CalibrCoeffPage(new CalibrCoefPresenter(analogInputsModel), _device),
                new InfoPage(new InfoPresenter(Resources.String381, string.Format("<b>{0}</b>",Resources.String599),
                    analogInputsModel,false, false)),
                new MeasurementPage(new MeasurementPresenter(analogInputsModel, _device), _device),
                new InfoPage(new InfoPresenter(Resources.String381, string.Empty, analogInputsModel, isDeviceWithCha,false))
            };
            if (isDeviceWithCha)
            {
                _pagesInputs.Insert(1, new InfoPage(new InfoPresenter(Resources.Attention
                    , "<b>" + Resources.SetJumper + "</b>", analogInputsModel, false, true)));
            }
        }

        private static InputsCalibrationPresenter CreateInputsPresenter(AnalogInputsModel model, Device device,
            MeasurementPointType measurementPointType)
        {
            return new InputsCalibrationPresenter(model, device, measurementPointType);
        }

        /// <inheritdoc />
        public IList<IWizardPage> GetInputsPages()
        {
            return _pagesInputs;
        }

        /// <inheritdoc />
        public void PrepareAnalogInputsCalibrating(Device device)
        {
            // Disables the device logic before opening the port; the output variant below does the
            // same steps.
            device.DisableLogic(_model.GetDeviceDescription());
            device.OpenPort();
        }

        /// <inheritdoc />
        public void PrepareAnalogOutputsCalibrating(Device device)
        {
            device.DisableLogic(_model.GetDeviceDescription()); 
            device.OpenPort(); 
        }

        /// <inheritdoc />
        public IEnumerable<IWizardPage> GetExtendedPages(Action stepForwardCallback)
        {
            // Resolves the named type from the assembly file in the application directory; because
            // this is an iterator, that happens only when the result is enumerated, and it yields
            // a single page.
            var extended = (IExtendedVersion)ModuleLoader.Resolve<IExtendedVersion>(
                AppDomain.CurrentDomain.BaseDirectory + "ElreVio.ExtendedVersion.dll",
                "ElreVio.ExtendedVersion.ExtendedVersion");
            yield return extended.GetPageExtended(new Action(stepForwardCallback));
        }

        /// <inheritdoc />
        public void ReadPouParameters(Device device)
        {
            device.OpenPort();
            // Stops at the first failed read, and the message includes that parameter's error
            // text.
            foreach (var item in _model.Parameters["pou"])
            {
                var success = device.ReadParameter(item);
                if (!success)
                {
                    throw new InvalidOperationException(Resources.String322 + "<br/><br/><i>" + item.Error + "</i>");
                }
            }
        }

        /// <inheritdoc />
        public void WritePouParameters(Device device)
        {
            device.OpenPort();
            foreach (var item in _model.Parameters["pou"])
            {
                var success = device.WriteParameter(item);
                if (!success)
                {
                    throw new InvalidOperationException(string.
                        Format(Resources.String367, item.Index + 1, item.Error));
                }
            }
            // The strategy is created before the load command is sent, and the wait is given 7 as
            // its limit; if the device does not come back, this throws before the port is
            // reopened.
            var rebootStrategy = device.RebootDeviceStrategyFactory.Create(_model.GetDeviceDescription());
            device.SendLoadCmd(true);
            if (!rebootStrategy.WaitingReboot(device, 7, null))
            {
                throw new InvalidOperationException(Resources.String334);
            }
            //  Перезагружаем устройство, перезагружаем порт.
            device.OpenPort();
        }

        public IEnumerable<Parameter> GetPouParameters()
        {
            return _model.Parameters["pou"];
        }

        /// <inheritdoc />
        public IEnumerable<IWizardPage> GetOutputPages()
        {
            foreach (var parameter in _model.Parameters["pou"])
            {
                // Each value must parse as TypeOutputEnum, otherwise this throws; discrete outputs
                // give no pages, the others give a minimum and a maximum page.
                var typeOutput = (TypeOutputEnum)Enum.Parse(typeof(TypeOutputEnum), parameter.Value);
                if (typeOutput != TypeOutputEnum.Discret)
                {
                    // Titles show the output number from 1, while the pages receive the zero-based
                    // index.
                    yield return new PageOutputMin($"<b>{Resources.String64} AO{parameter.Index + 1}</b>", parameter.Index, typeOutput, _device);
                    yield return new PageOutputMax($"<b>{Resources.String64} AO{parameter.Index + 1}</b>", parameter.Index, typeOutput, _device);
                }
            }
        }
    }
}

/*
 * Builds the calibration wizard pages for a PRM device and handles writing of its POU parameters.
 * The constructor creates one analog inputs model and one settings object and shares them across
 * the inputs pages, so those pages work on the same data. The inputs pages are built once and
 * reused, while the outputs page is built again each time the output pages are enumerated.
 * WritePouParameters writes every parameter of the "pou" group and then reloads the device and
 * waits for it to reboot.
 */
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.Calibrating.PR200;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Calibrating.PR200.Views;
using ProgramRelayFBD.Calibrating.PRMx3.Views;
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using AnalogInputsPage = ProgramRelayFBD.Calibrating.PR200.Views.AnalogInputsPage;
using InputsCalibrationPage = ProgramRelayFBD.Calibrating.PR200.Views.InputsCalibrationPage;

namespace ProgramRelayFBD.Calibrating.PRMx3
{
    public sealed class PrmElementSelectionPresenter : IElementSelectionPresenter
    {
        private readonly CalibratingDataModel _model;
        private readonly Device _device;
        /// <summary>
        /// Filled once in the constructor; GetInputsPages hands out this same list instance on
        /// every call rather than a copy.
        /// </summary>
        private readonly List<Owen.ExternalInterfaces.IWizardPage> _pagesInputs;

        public string AdditionalInfo { get; }

        public PrmElementSelectionPresenter(CalibratingDataModel model, Device device, string deviceName)
        {
            _model = model;
            _device = device;
            // Settings are sized by the analog input count from the device description and are
            // shared with the model, the presenter and the agent factory, so all input pages agree
            // on channel layout.
            var prm3InputsSettings = new PRM3InputsSettings(_model.GetDeviceDescription().GetAnalogInputCount());
            var prmAnalogInputsModel = new PrmAnalogInputsModel(_model, prm3InputsSettings);
            var analogInputsPage = new AnalogInputsPage(
                new AnalogInputsPresenter(prmAnalogInputsModel, model, prm3InputsSettings), device);
            // Page order is the wizard order: channel selection, calibration at the Maximum point,
            // then the info page.
            _pagesInputs = new List<Owen.ExternalInterfaces.IWizardPage>
                { analogInputsPage,
                    new InputsCalibrationPage(
                        CreateInputsPresenter(prmAnalogInputsModel, device, MeasurementPointType.Maximum, prm3InputsSettings), device),
                    new InfoPage(new InfoPresenter(Resources.String381, "<b>" + Resources.String599 + "</b>", prmAnalogInputsModel, false))
                };
            AdditionalInfo = string.Format(Resources.PrmCalibrationAddedToDeviceWarning, deviceName);
        }

        private static InputsCalibrationPresenter CreateInputsPresenter(PrmAnalogInputsModel model, Device device, MeasurementPointType measurementPointType,
            IPrmInputsCalibrationSettings settings)
        {
            return new InputsCalibrationPresenter(model, device, measurementPointType, new PrmInputsAgentFactory(settings));
        }

        public void PrepareAnalogInputsCalibrating(Device device)
        {
            device.DisableLogic(_model.GetDeviceDescription());
        }

        public void PrepareAnalogOutputsCalibrating(Device device)
        {
        }

        public IList<Owen.ExternalInterfaces.IWizardPage> GetInputsPages()
        {
            return _pagesInputs;
        }

        public void ReadPouParameters(Device device)
        {
        }

        /// <summary>
        /// The callback is not used; this returns the same lazily built sequence as GetOutputPages.
        /// </summary>
        public IEnumerable<Owen.ExternalInterfaces.IWizardPage> GetExtendedPages(Action stepForwardCallback)
        {
            return GetOutputPages();
        }

        public void WritePouParameters(Device device)
        {
            // Parameters are written in order, and the first failure throws with a 1-based index
            // and that parameter's error; writes made before the failure stay on the device.
            foreach (var parameter in _model.Parameters["pou"])
                if (!device.WriteParameter(parameter))
                    throw new InvalidOperationException(String.Format(Resources.String367, parameter.Index + 1, parameter.Error));
            // The reboot strategy is created before the load command is sent, so waiting can start
            // right after the command.
            var rebootDeviceStrategy = device.RebootDeviceStrategyFactory.Create(_model.GetDeviceDescription());
            device.SendLoadCmd(true);
            // A false result from the wait means the device did not come back, and this is
            // reported as an exception.
            if (!rebootDeviceStrategy.WaitingReboot(device, 7, null))
                throw new InvalidOperationException(Resources.String334);
        }

        public IEnumerable<Parameter> GetPouParameters()
        {
            return _model.Parameters["pou"];
        }

        /// <summary>
        /// Iterator method: nothing is created until the sequence is enumerated, and each
        /// enumeration builds a new page, presenter and agent.
        /// </summary>
        public IEnumerable<Owen.ExternalInterfaces.IWizardPage> GetOutputPages()
        {
            yield return new AnalogOutputsPage(new PresentationLayer.Calibrating.PRMx3.AnalogOutputsPresenter(
                new AnalogOutputsAgent(_model, _device, new PRM3OutputsSettings())));
        }
    }
}

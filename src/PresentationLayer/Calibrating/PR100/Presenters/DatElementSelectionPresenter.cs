/*
 * Adapts the element-selection interface for this device family. Logic is enabled and disabled
 * directly on the device with its description, and input calibration starts from the type
 * selection page. Output pages, extended pages and POU parameter reads and writes are handed to a
 * PR200 ElementSelectionPresenter built on the same model and device.
 */
using System;
using System.Collections.Generic;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Calibrating.PR200.Presenters;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters
{
    internal class DatElementSelectionPresenter : IElementSelectionPresenter
    {
        private readonly DeviceDescription _description;
        private readonly Device _device;
        private readonly CalibratingDataModel _model;
        private readonly ElementSelectionPresenter _pr200Presenter;

        public DatElementSelectionPresenter(DeviceDescription description, Device device, CalibratingDataModel model)
        {
            _description = description;
            _device = device;
            _model = model;
            // Created once here and reused by every delegating method below.
            _pr200Presenter = new ElementSelectionPresenter(_model, _device);
        }

        public void DisableLogic()
        {
            _device.DisableLogic(_description);
        }

        public void EnableLogic()
        {
            _device.EnableLogic(_description);
        }

        /// <summary>
        /// The device passed in is forwarded, not the one stored in this instance.
        /// </summary>
        public void PrepareAnalogOutputsCalibrating(Device device)
        {
            _pr200Presenter.PrepareAnalogOutputsCalibrating(device);
        }

        public IWizardPage CreateInputCalibrationTypeSelection()
        {
            return new CalibrationTypeSelectionPage(new CalibrationTypeSelectionPresenter(_device, _description));
        }

        public void ReadPouParameters(Device device)
        {
            _pr200Presenter.ReadPouParameters(device);
        }

        public IEnumerable<IWizardPage> GetOutputPages()
        {
            return _pr200Presenter.GetOutputPages();
        }

        public IEnumerable<IWizardPage> GetExtendedPages(Action p)
        {
            return _pr200Presenter.GetExtendedPages(p);
        }

        public IEnumerable<Parameter> GetPouParameters()
        {
            return _pr200Presenter.GetPouParameters();
        }

        public void WritePouParameters(Device device)
        {
            _pr200Presenter.WritePouParameters(device);
        }
    }
}

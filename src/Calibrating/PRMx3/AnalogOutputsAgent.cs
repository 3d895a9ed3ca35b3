/*
 * Provides the device operations that the per-channel analog output calibration pages rely on. It
 * reads the output count from the data model's device description and sets each channel's output
 * signal type through the model's "pou" parameters. It writes a "dEb" flag before and after
 * storing to EEPROM, and it yields a min page and a max page for each channel. Every device write
 * goes through WriteParameter, which turns a failed write into an InvalidOperationException
 * carrying an HTML message.
 */
using Owen.ProgrammableRelay;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.Calibrating.PRMx3
{
    public sealed class AnalogOutputsAgent
    {
        /// <summary>
        /// Supplies the device description and the indexed "pou" parameter table used by
        /// SetOutputSignalType.
        /// </summary>
        private readonly CalibratingDataModel _calibratingDataModel;
        private readonly Device _device;
        private readonly IPrmOutputsCalibrationSettings _prmOutputsCalibrationSettings;
        /// <summary>
        /// A single Parameter instance is reused for every flag write, and its Value is overwritten
        /// before each write, so it keeps the last value sent.
        /// </summary>
        private readonly Parameter _dEb;

        public AnalogOutputsAgent(
            CalibratingDataModel calibratingDataModel,
            Device device,
            IPrmOutputsCalibrationSettings prmOutputsCalibrationSettings)
        { 
            _calibratingDataModel = calibratingDataModel;
            _device = device;
            _prmOutputsCalibrationSettings = prmOutputsCalibrationSettings;
            _dEb = new Parameter("dEb", typeof(byte), Properties.Resources.SNvCalibrationFlag);
        }

        /// <summary>
        /// The count comes from the stored device description, not from a device read.
        /// </summary>
        internal int GetAnalogOutputCount()
        { 
            return _calibratingDataModel
                .GetDeviceDescription()
                .GetAnalogOutputCount();
        }

        internal void DisableEepromStore()
        {
            // Sets the flag to "2" and writes it at once; a failed write throws and stops the
            // caller.
            _dEb.Value = "2";
            WriteParameter(_dEb);
        }

        internal void EnableEepromStore(bool successfully)
        {
            // Sends "0" when successfully is true and "3" otherwise.
            _dEb.Value = successfully ? "0" : "3";
            WriteParameter(_dEb);
        }

        private void WriteParameter(Parameter p)
        {
            // Failure is reported only by exception, so callers never need to check a return
            // value; the message embeds the parameter description and the device error as HTML.
            if (!_device.WriteParameter(p))
                throw new InvalidOperationException($"{Properties.Resources.CSC_Parameter_write} <b>\"{p.Description}\"</b>.<br/><br/><font color='red'><b>{p.Error}</b></font><br/><br/>{Properties.Resources.CSC_Warning}");
        }

        internal void SetOutputSignalType(IEnumerable<int> channels, TypeOutputEnum signalType)
        {
            string signalTypeValue;
            // Only voltage and current map to a value, so any other type throws before any channel
            // is written.
            if (signalType == TypeOutputEnum.AnalogueVoltage)
                signalTypeValue = "1";
            else if (signalType == TypeOutputEnum.AnalogueCurrent)
                signalTypeValue = "4";
            else
                throw new NotSupportedException();

            // Channels are written in order, so a failure leaves the earlier channels written and
            // the later ones unchanged.
            foreach (var channel in channels)
            {
                // The channel number indexes the "pou" array directly and must be within its
                // range.
                var parameter = _calibratingDataModel.Parameters["pou"][channel];
                parameter.Value = signalTypeValue;
                WriteParameter(parameter);
            }
        }

        /// <summary>
        /// Pages are built lazily as the sequence is enumerated, and each channel gives a min page
        /// then a max page that share one manager; channels {0, 2} yield four pages labelled AO1,
        /// AO1, AO3, AO3.
        /// </summary>
        internal IEnumerable<IWizardPage> GetPages(
            IList<int> channels,
            TypeOutputEnum typeOutput)
        { 
            foreach (var channel in channels)
            {
                var manager = new PrmOutputsCalibrationManager(typeOutput, channel, _prmOutputsCalibrationSettings);
                yield return new PageOutputMin($"<b>{Properties.Resources.Prm200Output} AO{channel + 1}</b>", manager, _device, this);
                yield return new Views.PageOutputMax($"<b>{Properties.Resources.Prm200Output} AO{channel + 1}</b>", manager, _device, this);
            }
        }
    }
}

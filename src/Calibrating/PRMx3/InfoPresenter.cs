/*
 * Supplies the title, message and picture for an information page of the analog-input calibration
 * wizard, and builds the summary text shown at the end. Title, message and the picture switch are
 * fixed at construction. The picture follows the model's sensor type at the moment GetImage is
 * called.
 */
using ProgramRelayFBD.MVP;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Calibrating.PR200.Models;
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Calibrating.PRMx3
{
    /// <summary>
    /// Модель страницы с информацией о калибровке аналоговых датчиков
    /// </summary>
    public sealed class InfoPresenter : IInfoPresenter
    {
        private readonly AnalogInputsModel _model;
        private readonly string _title;
        private readonly string _displayedMessage;
        private readonly bool _displayPicture;

        public InfoPresenter(string title, string displayedMessage, AnalogInputsModel model, bool displayPicture)
        {
            _model = model;
            _title = title; 
            _displayedMessage = displayedMessage;
            _displayPicture = displayPicture;
        }

        public string GetTitle()
        {
            return _title;
        }

        public Image GetImage()
        {
            // Returns no picture when pictures are turned off. A sensor type not listed below
            // falls back to the current-sensor picture.
            if (!_displayPicture)
                return null;
            switch (_model.TypeSensor)
            {
                case EnumTypeSensor.Current:
                    return Resources.calib_i;
                case EnumTypeSensor.Resistance:
                    return Resources.calib_r;
                case EnumTypeSensor.Voltage:
                    return Resources.calib_u;
            }
            return Resources.calib_i;
        }

        public string GetMessage()
        {
            return _displayedMessage;
        }

        public string GetFinishMessage()
        {
            // When WriteAllChannels is set, every input is listed; for example, a count of 4 gives
            // channels 0–3. Otherwise only the selected channels are listed.
            var channels = _model.WriteAllChannels ? 
                Enumerable.Range(0, _model.GetDeviceDescription().GetAnalogInputCount()).ToArray() : _model.Channels;

            var sb = new StringBuilder();
            foreach (var t in channels)
            {
                // Work mode 1 gets String640 with that mode's description. Every other mode gets
                // the plain completion text. Channel numbers are shown starting at 1.
                if (_model.InputsWorkMode[t] == 1)
                    sb.Append(string.Format(Resources.String640, (t + 1), EnumHelper.GetDescription(
                        (TypeInputEnum)_model.InputsWorkMode[t])));
                else
                    sb.Append(string.Format(Resources.Calibration_ForChannelCompleted, (t + 1)));
            }

            return sb.ToString();
        }
        
        /// <summary>
        /// Maps the codes 4, 14 and 1 to sensor captions and throws NotSupportedException for any
        /// other code.
        /// </summary>
        private static string StringFromType(int value)
        {
            switch (value)
            {
                case 4:
                    return Resources.String306;
                case 14:
                    return Resources.SensorResistance0to400;
                case 1:
                    return Resources.String151;
                default:
                    throw new NotSupportedException("Тип датчика не определен!");
            }
        }
    }
}

/*
 * Supplies the title, picture and texts for one informational wizard page of the input
 * calibration. All content is fixed at construction except the image and the finish message. The
 * image follows the model's current sensor type. The finish message lists each calibrated channel,
 * using the model's channel selection and input modes as they are at the time of the call.
 */
using System.Drawing;
using System.Text;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Calibrating.PR200.Presenters
{
    public sealed class InfoPresenter : IInfoPresenter
    {
        #region fields

        private readonly AnalogInputsModel _model;
        private readonly string _title;
        private readonly string _displayedMessage;
        /// <summary>
        /// When set, the finish message ends with the jumper reminder text.
        /// </summary>
        private readonly bool _shouldAddJumperInfo;
        private readonly bool _diplsayImage;

        #endregion


        #region constructor

        public InfoPresenter(string title, string displayedMessage, AnalogInputsModel model,
                             bool shouldAddJumperInfo, bool diplsayImage)
        {
            _model = model;
            _title = title;
            _displayedMessage = displayedMessage;
            _shouldAddJumperInfo = shouldAddJumperInfo;
            _diplsayImage = diplsayImage;
        }

        #endregion


        #region IInfoPresenter members

        public string GetTitle()
        {
            return _title;
        }

        public Image GetImage()
        {
            // Returns null when pictures are turned off for this page, so callers must handle a
            // missing image.
            if (!_diplsayImage)
            {
                return null;
            }
            switch (_model.TypeSensor)
            {
                case EnumTypeSensor.Voltage:
                    return Resources.calib_u;
                case EnumTypeSensor.Resistance:
                    return Resources.calib_r;
                // Current and any sensor type not listed here fall through to the current-input
                // picture.
                case EnumTypeSensor.Current:
                default:
                    return Resources.calib_i;
            }
        }

        public string GetMessage()
        {
            return _displayedMessage;
        }

        public string GetFinishMessage()
        {
            int[] channels;
            // Uses the same channel choice as the measurement table: every input 0..N-1 when
            // WriteAllChannels is set, otherwise the selected Channels. For example, with 4 inputs
            // the loop below gets 0, 1, 2, 3.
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

            StringBuilder builder = new StringBuilder();

            foreach (int channel in channels)
            {
                // Channels in discrete mode get a different line naming their input type;
                // InputsWorkMode must already hold the device's modes, or every channel reads as
                // mode zero.
                if (_model.InputsWorkMode[channel] == (int) TypeInputEnum.Discret)
                {
                    // Channel numbers are shown one-based, so input 0 appears as channel 1.
                    builder.Append(string.Format(Resources.String640, channel + 1,
                                                 EnumHelper.GetDescription(
                                                     (TypeInputEnum) _model.InputsWorkMode[channel])));
                }
                else
                {
                    builder.Append(string.Format(Resources.Calibration_ForChannelCompleted, channel + 1));
                }
            }

            // The repeat and quit hints follow the per-channel lines in this fixed order, with the
            // optional jumper note last.
            builder.Append(Resources.Calibration_ClickRepeatToRepeat);
            builder.Append(Resources.Calibration_ClickOKToQuit);
            if (_shouldAddJumperInfo)
            {
                builder.Append(Resources.Calibration_CheckJumpersFinalInfo);
            }
            return builder.ToString();
        }
        #endregion
    }
}

/*
 * Lets the user pick a calibration model, a channel and a filter time before the calibration
 * points page. The constructor builds the models from the analog input count, selects the first
 * one and seeds the filter from it. Changing the model reapplies the current channel choice to it
 * and clears Error. IDataErrorInfo reports Error through the indexer for every column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Factories;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Views;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters
{
    internal class CalibrationTypeSelectionPresenter : MVP.BaseViewModel, ICalibrationTypeSelectionPresenter, IDataErrorInfo
    {
        private readonly Device _device;
        private readonly DeviceDescription _description;
        private double _filterValue;
        private ICalibrationModel _selectedModel;
        private int _selectedChannel;

        public CalibrationTypeSelectionPresenter(Device device, DeviceDescription description)
        {
            _device = device ?? throw new ArgumentNullException(nameof(device));
            _description = description ?? throw new ArgumentNullException(nameof(description));
            PossbileModels = Pr100CalibrationModelsFactory.CreateModels(_description.GetAnalogInputCount());
            SelectedModel = PossbileModels.First();
            FilterValue = SelectedModel.FilterTime.ToString();
        }

        public string this[string columnName] => Error;

        public ICalibrationModel SelectedModel
        {
            get { return _selectedModel; }
            set
            {
                _selectedModel = value;
                // Reassigning the stored channel copies the current selection onto the newly
                // chosen model. During construction the stored value is 0, so the first model
                // starts with channel 0 only.
                SelectedChannel = _selectedChannel;
                Error = String.Empty;
                OnPropertyChanged(nameof(FilterValue));
            }
        }

        public int SelectedChannel
        {
            get { return _selectedChannel; }
            set
            {
                _selectedChannel = value;
                // -1 stands for all channels, which becomes 0 to MaxChannels-1; any other value
                // selects that single channel.
                SelectedModel.SelectedChannels = value != -1
                    ? new List<int>() {value}
                    : Enumerable.Range(0, MaxChannels);
            }
        }

        public IEnumerable<ICalibrationModel> PossbileModels { get; }

        /// <summary>
        /// Counts only inputs whose calibration type is Standard.
        /// </summary>
        public int MaxChannels =>
            _description.InputDescriptions
                .Where(d => d.CalibrationType == IOCalibrationType.Standard)
                .Count();

        public string FilterValue
        {
            get
            {
                return SelectedModel.FilterTime.ToString();
            }
            set
            {
                // The range check is inclusive. An unparsable or out-of-range value leaves the
                // model unchanged and sets Error to the allowed range instead.
                if (float.TryParse(value, out var result) && result >= _selectedModel.FilterMinValue &&
                    result <= _selectedModel.FilterMaxValue)
                {
                    SelectedModel.FilterTime = result;
                    Error = String.Empty;
                }
                else
                {
                    Error = String.Format(Resources.ValueRangeString, SelectedModel.FilterMinValue,
                        SelectedModel.FilterMaxValue);
                }
                // Raised in both branches so the bound field redisplays the model's value even
                // after a rejected entry.
                OnPropertyChanged(nameof(FilterValue));
            }
        }

        public string Error { get; private set; }

        /// <summary>
        /// Starts at -1 so the first entry means all channels; with MaxChannels 2 the indexes are
        /// -1, 0 and 1.
        /// </summary>
        public IEnumerable<ChannelPresenter> ChannelPresenters =>
            Enumerable.Range(-1, MaxChannels+1).Select(ind => new ChannelPresenter(ind));

        public IWizardPage CreateCalibrationPointsSettings()
        {
            // The page is built for whichever model is selected at the moment of the call.
            return new CalibrationPointsSettingsPage(
                new CalibrationPointsSettingsPresenter(SelectedModel, _device, _description));
        }
    }

    public class ChannelPresenter
    {
        public ChannelPresenter(int index)
        {
            Index = index;
        }

        public int Index { get; }

        public override string ToString()
        {
            if (Index < 0)
                return Resources.Calibration_AllChannels;

            // Indexes are shown from 1, so index 0 appears as the first channel.
            return string.Format(Resources.Calibration_ChannelName, Index + 1);
        }
    }
}

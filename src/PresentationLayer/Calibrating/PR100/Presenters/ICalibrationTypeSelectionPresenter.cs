/*
 * Presenter for choosing a calibration model and channel, with the filter value held as a string
 * and errors reported through IDataErrorInfo; it exposes channel presenters and creates the points
 * settings page.
 */
using Owen.ExternalInterfaces;
using System.Collections.Generic;
using System.ComponentModel;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters
{
    public interface ICalibrationTypeSelectionPresenter:IDataErrorInfo
    {
        ICalibrationModel SelectedModel { get; set; }
        int SelectedChannel { get; set; }
        IEnumerable<ICalibrationModel> PossbileModels { get; }
        int MaxChannels { get; }
        string FilterValue { get; set; }
        IEnumerable<ChannelPresenter> ChannelPresenters { get; }
        IWizardPage CreateCalibrationPointsSettings();
    }
}

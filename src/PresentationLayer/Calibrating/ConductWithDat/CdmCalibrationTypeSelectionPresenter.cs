/*
 * Backs the wizard page where the user picks a CDM calibration model, a channel or all channels,
 * and a filter time. The constructor maps CDM channels to their positions among the device's
 * REAL-typed inputs and selects the first model. Changing the model or channel pushes the chosen
 * real indexes into the model. The filter text is validated against the model's limits and exposed
 * through `IDataErrorInfo`. The next page is built from the configured model.
 */
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Models;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ProgramRelayFBD.MVP;
using ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.ConductWithDat;

internal class CdmCalibrationTypeSelectionPresenter :
    BaseViewModel, ICalibrationTypeSelectionPresenter, IDataErrorInfo
{
    private readonly Device _device;
    private readonly DeviceDescription _description;
    private ICalibrationModel _selectedModel;
    private int _selectedChannel;
    private readonly List<int> _cdmRealIndexes;

    public CdmCalibrationTypeSelectionPresenter(Device device, DeviceDescription description)
    {
        _device = device ?? throw new ArgumentNullException(nameof(device));
        _description = description ?? throw new ArgumentNullException(nameof(description));
        // The position is taken after filtering to REAL-typed inputs. For inputs [REAL CDM, INT,
        // REAL other, REAL CDM], the result is [0, 2].
        _cdmRealIndexes = _description.InputDescriptions.Where(i => i.RealVariableType == VariableType.REALTYPE).Select((a, i) => (Arg: a, Index: i))
            .Where(p => p.Arg.CalibrationType == IOCalibrationType.CDMMEASURINGMODULE).Select(p => p.Index).ToList();
        PossbileModels = CdmCalibrationModelsFactory.CreateModels(MaxChannels, _description.GetAnalogInputCount());
        // Throws if the factory returns no models. The setter also maps channel 0, which requires
        // at least one CDM REAL input.
        SelectedModel = PossbileModels.First();
        FilterValue = SelectedModel.FilterTime.ToString();

    }

    /// <summary>
    /// Every column reports the same single `Error` message.
    /// </summary>
    public string this[string columnName] => Error;

    public ICalibrationModel SelectedModel
    {
        get => _selectedModel;
        set
        {
            _selectedModel = value;
            // Re-applies the current channel so the newly selected model receives the same channel
            // selection. `_selectedModel` must be assigned first, because the channel setter
            // writes into it.
            SelectedChannel = _selectedChannel;
            Error = string.Empty;
            OnPropertyChanged(nameof(FilterValue));
        }
    }

    public int SelectedChannel
    {
        get => _selectedChannel;
        set
        {
            _selectedChannel = value;
            // −1 means all channels: the model gets the whole index list. Any other value picks
            // one real index, such as 1 → `_cdmRealIndexes[1]`.
            _selectedModel.SelectedChannels = value != -1 ? new List<int> { _cdmRealIndexes[value] }
                    : _cdmRealIndexes;
        }
    }

    public IEnumerable<ICalibrationModel> PossbileModels { get; }

    /// <summary>
    /// Counts CDM inputs of any variable type, unlike `_cdmRealIndexes`.
    /// </summary>
    public int MaxChannels => _description.InputDescriptions.Where(d => d.CalibrationType == IOCalibrationType.CDMMEASURINGMODULE).Count();

    public string FilterValue 
    {         
        get => SelectedModel.FilterTime.ToString();
        set
        {
            // Accepts only a parsable value within the inclusive min–max range. On failure the
            // model keeps its previous filter time.
            if(float.TryParse(value, out float val) && val >= _selectedModel.FilterMinValue && val <= _selectedModel.FilterMaxValue){
                SelectedModel.FilterTime = val;
                Error = string.Empty;
            }
            else 
                Error = string.Format(Properties.Resources.ValueRangeString, SelectedModel.FilterMinValue, SelectedModel.FilterMaxValue);   
            // Raised on every set, so the view re-reads the model's stored time even after invalid
            // input.
            OnPropertyChanged(nameof(FilterValue));
        }
    }

    public string Error { get; private set; }

    /// <summary>
    /// For `MaxChannels` 2, this yields indexes −1, 0 and 1. The −1 "all" entry borrows real index
    /// `_cdmRealIndexes[0]`, and each enumeration creates new presenter instances.
    /// </summary>
    public IEnumerable<ChannelPresenter> ChannelPresenters => Enumerable.Range(-1, MaxChannels + 1)
        .Select(ind => new CdmChannelCalibrationPresenter(ind, _cdmRealIndexes[ind >= 0 ? ind : 0]));

    public IWizardPage CreateCalibrationPointsSettings()
    {
        return new CalibrationPointsSettingsPage(new CalibrationPointsSettingsPresenter(SelectedModel, _device, _description));
    }

    private class CdmChannelCalibrationPresenter : ChannelPresenter
    {
        private readonly int _realIndex;

        public CdmChannelCalibrationPresenter(int index, int realIndex) : base(index) {
            _realIndex = realIndex;
        }

        public override string ToString()
        {
            if (Index < 0)
                return Properties.Resources.Calibration_AllChannels;
            // Both numbers are one-based. Index 0 with real index 2 shows as "CDM 1 (… 3)".
            return $"CDM {Index + 1} ({Properties.Resources.String402} {_realIndex + 1})";
        }
    }
}

/*
 * Wizard page where the user chooses a calibration model, a channel and a filter value. Combo-box
 * selection handlers write each choice into the presenter. The filter text box is bound to the
 * presenter's FilterValue, and an error provider shows validation errors beside it. On Next, every
 * later wizard page is replaced by one points-settings page that the presenter builds. StepForward
 * lets the wizard advance only while the presenter reports no error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters
{
    public partial class CalibrationTypeSelectionPage : UserControl, IWizardPage
    {
        private readonly ICalibrationTypeSelectionPresenter _presenter;

        public CalibrationTypeSelectionPage()
        {
            InitializeComponent();
        }

        public CalibrationTypeSelectionPage(ICalibrationTypeSelectionPresenter presenter) : this()
        {
            _presenter = presenter;

            _calibrationTypeComboBox.Items.AddRange(_presenter.PossbileModels);
            // The cast holds because every item in this combo came from PossbileModels.
            _calibrationTypeComboBox.SelectedIndexChanged += (s, e) => _presenter.SelectedModel = (ICalibrationModel) _calibrationTypeComboBox.SelectedItem;

            _channelsComboBox.Items.AddRange(_presenter.ChannelPresenters.ToArray());
            // The items are ChannelPresenter objects, so the presenter receives the channel's
            // Index rather than its position in the list.
            _channelsComboBox.SelectedIndexChanged += (s, e) => _presenter.SelectedChannel = ((ChannelPresenter)_channelsComboBox.SelectedItem).Index;

            _channelsLabel.Text = Resources.Calibration_ChannelsToCalibrate;
            // The 0.1 to 60 range also appears in the filter tooltip text below, so both strings
            // must change together.
            _filterLabel.Text = string.Format(Resources.CalibrationFilterTimeout, "0.1", "60");
            _signalTypeLabel.Text = Resources.Calibration_SignalType;
            _groupBox.HeaderItem.Text = Resources.Calibration_SelectSettings;
            _resetLink.Text = Resources.Calibration_ResetSettings;
            _resetLink.Click += (s, e) => SetDefaults();

            // A negative padding draws the warning icon inside the right edge of the text box.
            _filterError.SetIconPadding(_filterValueBox, -20);

            // This runs after the handlers are attached, so setting the indexes also pushes the
            // defaults into the presenter.
            SetDefaults();


            NTooltipInfo channelInfo = _channelsTooltip.TooltipInfo;
            channelInfo.ContentText = Resources.Calibration_ChannelsToCalibrateTooltip;
            channelInfo.ContentImage = Resources.Information_16;
            channelInfo.VisibleDuration = -1;
            channelInfo.FooterText = " ";
            channelInfo.InitialDelay = 100;

            NTooltipInfo filterInfo = _filterTooltip.TooltipInfo;
            filterInfo.ContentText = string.Format(Resources.Calibration_FilterWithRangeTooltip, "0.1", "60");
            filterInfo.ContentImage = Resources.Information_16;
            filterInfo.VisibleDuration = -1;
            filterInfo.FooterText = " ";
            filterInfo.InitialDelay = 100;

            NTooltipInfo signalInfo = _signalsTooltip.TooltipInfo;
            signalInfo.ContentText = Resources.Calibration_SignalTypeTooltip;
            signalInfo.ContentImage = Resources.Information_16;
            signalInfo.VisibleDuration = -1;
            signalInfo.FooterText = " ";
            signalInfo.InitialDelay = 100;

            components = new Container();
            // Registering the BindingSource in components lets Dispose release it.
            BindingSource bindingSource = new BindingSource(components) { presenter };
            // OnPropertyChanged writes the typed text into FilterValue on every edit, not only
            // when focus leaves the box.
            Binding b = new BindingEx("Text", bindingSource, "FilterValue", presenter, true, DataSourceUpdateMode.OnPropertyChanged);
            _filterValueBox.DataBindings.Add(b);
            _filterError.DataSource = bindingSource;
            _filterError.Icon = Owen.ExternalInterfaces.Properties.Resources.warning_2099;
        }

        private void SetDefaults()
        {
            _calibrationTypeComboBox.SelectedIndex = 0;
            // Index 1 requires at least two channel entries.
            _channelsComboBox.SelectedIndex = 1;
            // The value reaches the text box through the data binding.
            _presenter.FilterValue = "1";
        }

        public string Title
        {
            get { return Properties.Resources.Calibration_SelectSettingsTitle; }
        }
        public IWizard Wizard { get; set; }
        public bool IsSkip { get { return false; } }

        public void Activate()
        {
        }

        public bool Finish()
        {
            return false;
        }

        public void OnCancel()
        {
        }

        public void OnGoingToNext()
        {
            IWizardDynamic wizard = Wizard as IWizardDynamic;
            if (wizard == null)
            {
                throw new NotSupportedException("IWizardDynamic");
            }
            // Later pages are cleared first, so going Back and then Next again rebuilds the next
            // page from the current choices instead of stacking duplicates.
            wizard.RemoveAllPagesAfter(this);
            IWizardPage page = _presenter.CreateCalibrationPointsSettings();
            wizard.AddPages(new List<IWizardPage>(1){page});
        }

        public void OnGoingToPrevious()
        {
        }

        public void OnGoneToNext()
        {
        }

        public bool StepForward()
        {
            // A null or empty Error means the filter value is valid.
            return string.IsNullOrEmpty(_presenter.Error);
        }
    }
}

/*
 * A wizard page for analog-input calibration that binds its text boxes and sensor-type combo to an
 * IAnalogInputsPresenter through one BindingSource. Validation errors come back from the presenter
 * through IDataErrorInfo to the BindingEx bindings and the ErrorProvider. When the presenter
 * raises TypeSensorChanged, the page relabels the min, mid and max fields and reloads their
 * default point values. StepForward passes the chosen channels to the presenter and prepares the
 * device. If preparation fails, the page restores the device parameters and finishes the wizard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AQteck.MessageBox;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Calibrating.PR200.Presenters;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Calibrating.PR200.Views
{
    public class AnalogInputsPage : PageBase
    {
        /// <summary>
        /// Owns the calibration settings and their validation; the controls read and write it only
        /// through the bindings set up in the public constructor.
        /// </summary>
        private readonly IAnalogInputsPresenter _presenter;
        /// <summary>
        /// Passed to the presenter when preparing for calibration and when restoring the device
        /// parameters.
        /// </summary>
        private readonly Device _device;
        private IContainer components;
        private NGroupBoxEx nGroupBoxEx1;
        private NTextBox textValueMax;
        private Label labelValueMax;
        private Label label1;
        private NComboBox comboTypeSensor;
        private NTextBox textValueMin;
        private NTextBox textValueMid;
        private Label labelValueMid;
        private Label labelValueMin;
        private NTextBox textTimeFilter;
        private Label labelFilter;
        private NRichTextLabel resetSettings;
        private Label label2;
        private NComboBox comboSelectChannel;
        private ErrorProvider errorProvider1;
        private NTextBox _additionalResistanceTextBox;
        private Label _additionalResistanceLabel;

        public override string Title => Resources.String399;

        /// <summary>
        /// Chained from the public constructor so the designer controls exist before any binding is
        /// attached to them.
        /// </summary>
        private AnalogInputsPage()
            :base()
        {
            InitializeComponent();
        }

        public AnalogInputsPage(IAnalogInputsPresenter presenter, Device device)
            : this()
        {
            
            // The BindingSource below is added to this container, so Dispose releases it together
            // with the page.
            components = new System.ComponentModel.Container();
            _presenter = presenter;
            _device = device;

           
            // One shared source lets every binding and the ErrorProvider see the same presenter
            // property-change notifications.
            var dataSource = new BindingSource(components) { DataSource = presenter };

            // With DataSourceUpdateMode.Never, the Enabled state flows only from the presenter to
            // the control.
            textValueMid.DataBindings.Add("Enabled", dataSource, nameof(presenter.MeasuringMidPointEnabled), false, DataSourceUpdateMode.Never);
            textValueMin.DataBindings.Add("Enabled", dataSource, nameof(presenter.MeasuringMinPointEnabled), false, DataSourceUpdateMode.Never);
            // The presenter is handed over as IDataErrorInfo; `as` yields null if it does not
            // implement that interface.
            var bindingMinSignal = new BindingEx("Text", dataSource, nameof (presenter.MinSignal), presenter as IDataErrorInfo);
            textValueMin.DataBindings.Add(bindingMinSignal);
            var bindingMidSignal = new BindingEx("Text", dataSource, nameof (presenter.MidSignal), presenter as IDataErrorInfo);
            textValueMid.DataBindings.Add(bindingMidSignal);
            var bindingMaxSignal = new BindingEx("Text", dataSource, nameof (presenter.MaxSignal), presenter as IDataErrorInfo);
            textValueMax.DataBindings.Add(bindingMaxSignal);

            var bindingTimeFilter = new BindingEx("Text", dataSource, nameof (presenter.TimeFilter), presenter as IDataErrorInfo);
            textTimeFilter.DataBindings.Add(bindingTimeFilter);

            var bindingAdditionalResistanceSignal = new BindingEx("Text", dataSource,
                nameof(presenter.AdditionalResistorValue), presenter as IDataErrorInfo);
            _additionalResistanceTextBox.DataBindings.Add(bindingAdditionalResistanceSignal);
            // The resistance box is enabled only while the presenter reports that an additional
            // resistor is required.
            _additionalResistanceTextBox.DataBindings.Add("Enabled", dataSource, nameof(presenter.IsAdditionalResistorRequired), false, DataSourceUpdateMode.OnPropertyChanged);
            
            var bindingTypeSensor = 
                new Binding(nameof(comboTypeSensor.SelectedIndex), dataSource, nameof(presenter.TypeSensor), false, DataSourceUpdateMode.OnPropertyChanged);
            bindingTypeSensor.Parse += (sender, args) =>
                {
                    // Parse turns the selected index into that item's Tag before the value is
                    // written to presenter.TypeSensor.
                    args.Value = comboTypeSensor.Items[(int)args.Value].Tag;
                };
            bindingTypeSensor.Format += (sender, args) =>
            {
                // Format is the reverse step: it finds the index of the item whose Tag equals the
                // presenter value, and yields -1 when no item matches.
                args.Value = comboTypeSensor.Items.Cast<NListBoxItem>().ToList().FindIndex(item => Equals(item.Tag, args.Value));
            };
            comboTypeSensor.DataBindings.Add(bindingTypeSensor);

            // The filter label shows the presenter's allowed minimum and maximum filter values.
            labelFilter.Text = string.Format(Resources.CalibrationFilterTimeout,_presenter.MinMaxFilterValues.Item1,_presenter.MinMaxFilterValues.Item2);

            errorProvider1.DataSource = dataSource;
            errorProvider1.Icon = Owen.ExternalInterfaces.Properties.Resources.warning_2099;

            presenter.TypeSensorChanged += (a, b) =>
            {
                DisplayDefaultValues();
            };

            resetSettings.Item.HyperLinkClick += OnItemHyperLinkClick;

            // Detaches the hyperlink handler when the page is disposed.
            DisposedComponent.Register(this, () =>
            {
                resetSettings.Item.HyperLinkClick -= this.OnItemHyperLinkClick;
            });
        }

        protected override void Initialize()
        {
            // Items are loaded before TypeSensor is set, so the Format handler can find a matching
            // Tag.
            comboTypeSensor.Items.AddRange(_presenter.GetTypeSensorItems());
            _presenter.TypeSensor = EnumTypeSensor.Current;

            // The first channel entry stands for all channels. With AnalogueInputCount 3, the tags
            // are {0,1,2} for it, then {0}, {1} and {2} for the single channels.
            var typeAllChanelCaption = new NListBoxItem(Resources.String401);
            var indexesChannels = new List<int>();

            comboSelectChannel.Items.Add(typeAllChanelCaption);
            for (var i = 0; i < _presenter.AnalogueInputCount; i++)
            {
                NListBoxItem item = new NListBoxItem(Resources.String402 + " " + (i + 1))
                {
                    Tag = new[] {i}
                };
                indexesChannels.Add(i);
                comboSelectChannel.Items.Add(item);
            }

            // The tag is assigned after the loop because the full index array exists only then.
            typeAllChanelCaption.Tag = indexesChannels.ToArray();
            comboSelectChannel.SelectedIndex = 0;
        }

        public override void OnCancel()
        {
            _presenter.RestoreDeviceParameters(_device,true);
        }

        public override void OnGoneToNext()
        {
            // Resets the page after advancing, so a later visit starts from defaults.
            ResetToDefaults();
        }
        public override void OnGoingToPrevious()
        {
            // Shows all three navigation buttons again when the user comes back from a later step.
            _wizard.SetVisibleCancelButton(true);
            _wizard.SetVisibleNextButton(true);
            _wizard.SetVisiblePrevButton(true);
        }
        private void OnItemHyperLinkClick(object sender, NHyperLinkEventArgs e)
        {
            // Only the "#" link is handled; any other URL throws NotSupportedException.
            if (e.Url == "#")
            {
                ResetToDefaults();
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        private void ResetToDefaults()
        {
            // If index 1 is already selected, reselecting it would change nothing, so defaults are
            // shown directly. Otherwise the new index goes through the binding to
            // presenter.TypeSensor.
            comboSelectChannel.SelectedIndex = 0;
            _presenter.ResetModel();
            if (comboTypeSensor.SelectedIndex == 1)
            {
                DisplayDefaultValues();
            }
            else
            {
                comboTypeSensor.SelectedIndex = 1;
            }
        }

        public override bool StepForward()
        {
            // A non-empty aggregate error from the presenter blocks the step before anything is
            // applied.
            if (!string.IsNullOrEmpty(_presenter.Error))
            {
                MessageBoxEx.Show(Resources.ShouldFixPageWithWrongData, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
                return false;
            }
            
            _presenter.Channels = (int[])(object)comboSelectChannel.SelectedItem;
            _presenter.Apply();
            // Returns true only when preparation succeeds. ArgumentException and
            // InvalidOperationException are shown to the user; other exceptions propagate. The
            // cursor is reset in every case.
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                _presenter.PrepareToCalibrating(_device);
                return true;
            }
            catch (ArgumentException errorMustBeInRange)
            {
                MessageBoxEx.Show(errorMustBeInRange.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
            catch (InvalidOperationException errorMustBeInRange)
            {
                MessageBoxEx.Show(errorMustBeInRange.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // Runs only after a caught failure. Wizard.Finish runs even when the restore throws
            // InvalidOperationException.
            try
            {
                _presenter.RestoreDeviceParameters(_device, true);
            }
            catch (InvalidOperationException ie)
            {
                MessageBoxEx.Show(ie.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
            finally
            {
                Wizard.Finish();
            }
            
            return false;
        }

        private void DisplayDefaultValues()
        {
            // Only the Current case appends a unit to its labels. Sensor types not listed here
            // keep their previous labels.
            switch (_presenter.TypeSensor)
            {
                case EnumTypeSensor.Current:
                    labelValueMin.Text = Resources.String342 + ", " + _presenter.GetCurrentUnit();
                    labelValueMid.Text = Resources.String589 + ", " + _presenter.GetCurrentUnit();
                    labelValueMax.Text = Resources.String492 + ", " + _presenter.GetCurrentUnit();

                    break;
                case EnumTypeSensor.Voltage:
                    labelValueMin.Text = Resources.String341;
                    labelValueMid.Text = Resources.String590;
                    labelValueMax.Text = Resources.String491;
                    break;
                case EnumTypeSensor.Resistance:
                    labelValueMin.Text = Resources.String591;
                    labelValueMid.Text = Resources.String592;
                    labelValueMax.Text = Resources.String593;
                    break;
            }
            _presenter.ResetModel();
            // GetPointValues returns min, mid and max at indexes 0, 1 and 2. The invariant culture
            // keeps a '.' decimal separator whatever the UI culture is, so 4.5 becomes "4.5",
            // never "4,5".
            _presenter.MinSignal = _presenter.GetPointValues(_presenter.TypeSensor)[0].ToString(System.Globalization.CultureInfo.InvariantCulture);
            _presenter.MidSignal = _presenter.GetPointValues(_presenter.TypeSensor)[1].ToString(System.Globalization.CultureInfo.InvariantCulture);
            _presenter.MaxSignal = _presenter.GetPointValues(_presenter.TypeSensor)[2].ToString(System.Globalization.CultureInfo.InvariantCulture);


        }

        protected override void Dispose(bool disposing)
        {
            // The container disposes the BindingSource and any other components added to it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: texts and positions come from the resource manager, with layout
        /// suspended until every control has been added.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(AnalogInputsPage));
            nGroupBoxEx1 = new NGroupBoxEx();
            _additionalResistanceTextBox = new NTextBox();
            _additionalResistanceLabel = new Label();
            textValueMax = new NTextBox();
            label1 = new Label();
            labelValueMax = new Label();
            comboTypeSensor = new NComboBox();
            textValueMin = new NTextBox();
            textValueMid = new NTextBox();
            labelValueMid = new Label();
            labelValueMin = new Label();
            textTimeFilter = new NTextBox();
            labelFilter = new Label();
            resetSettings = new NRichTextLabel();
            label2 = new Label();
            comboSelectChannel = new NComboBox();
            errorProvider1 = new ErrorProvider(components);
            ((ISupportInitialize)nGroupBoxEx1).BeginInit();
            nGroupBoxEx1.SuspendLayout();
            ((ISupportInitialize)resetSettings).BeginInit();
            ((ISupportInitialize)errorProvider1).BeginInit();
            SuspendLayout();

            nGroupBoxEx1.Controls.Add(_additionalResistanceTextBox);
            nGroupBoxEx1.Controls.Add(_additionalResistanceLabel);
            nGroupBoxEx1.Controls.Add(textValueMax);
            nGroupBoxEx1.Controls.Add(label1);
            nGroupBoxEx1.Controls.Add(labelValueMax);
            nGroupBoxEx1.Controls.Add(comboTypeSensor);
            nGroupBoxEx1.Controls.Add(textValueMin);
            nGroupBoxEx1.Controls.Add(textValueMid);
            nGroupBoxEx1.Controls.Add(labelValueMid);
            nGroupBoxEx1.Controls.Add(labelValueMin);
            nGroupBoxEx1.Controls.Add(textTimeFilter);
            nGroupBoxEx1.Controls.Add(labelFilter);
            nGroupBoxEx1.FillInfo.FillStyle = (FillStyle)1;
            nGroupBoxEx1.HeaderFillInfo.FillStyle = (FillStyle)1;
            nGroupBoxEx1.HeaderItem.Padding = new NPadding(4, 0, 0, 0);
            nGroupBoxEx1.HeaderItem.Text = resources.GetString("nGroupBoxEx1.HeaderItem.Text");
            nGroupBoxEx1.HeaderShadowInfo.Draw = false;
            nGroupBoxEx1.HeaderStrokeInfo.Rounding = 4;
            resources.ApplyResources(nGroupBoxEx1, "nGroupBoxEx1");
            nGroupBoxEx1.Name = "nGroupBoxEx1";
            nGroupBoxEx1.ShadowInfo.Draw = false;
            nGroupBoxEx1.StrokeInfo.Rounding = 5;

            _additionalResistanceTextBox.DisplayErrorMessage = true;
            _additionalResistanceTextBox.ErrorMessage = "qwe";
            resources.ApplyResources(_additionalResistanceTextBox, "_additionalResistanceTextBox");
            _additionalResistanceTextBox.Name = "_additionalResistanceTextBox";

            _additionalResistanceLabel.BackColor = Color.Transparent;
            resources.ApplyResources(_additionalResistanceLabel, "_additionalResistanceLabel");
            _additionalResistanceLabel.Name = "_additionalResistanceLabel";

            resources.ApplyResources(textValueMax, "textValueMax");
            textValueMax.Name = "textValueMax";

            resources.ApplyResources(label1, "label1");
            label1.BackColor = Color.Transparent;
            label1.Name = "label1";

            labelValueMax.BackColor = Color.Transparent;
            resources.ApplyResources(labelValueMax, "labelValueMax");
            labelValueMax.Name = "labelValueMax";

            comboTypeSensor.ListProperties.ColumnOnLeft = false;
            resources.ApplyResources(comboTypeSensor, "comboTypeSensor");
            comboTypeSensor.Name = "comboTypeSensor";

            resources.ApplyResources(textValueMin, "textValueMin");
            textValueMin.Name = "textValueMin";

            resources.ApplyResources(textValueMid, "textValueMid");
            textValueMid.Name = "textValueMid";

            labelValueMid.BackColor = Color.Transparent;
            resources.ApplyResources(labelValueMid, "labelValueMid");
            labelValueMid.Name = "labelValueMid";

            labelValueMin.BackColor = Color.Transparent;
            resources.ApplyResources(labelValueMin, "labelValueMin");
            labelValueMin.Name = "labelValueMin";

            textTimeFilter.DisplayErrorMessage = true;
            textTimeFilter.ErrorMessage = "qwe";
            resources.ApplyResources(textTimeFilter, "textTimeFilter");
            textTimeFilter.Name = "textTimeFilter";

            labelFilter.BackColor = Color.Transparent;
            resources.ApplyResources(labelFilter, "labelFilter");
            labelFilter.Name = "labelFilter";

            resetSettings.FillInfo.Draw = false;
            resources.ApplyResources(resetSettings, "resetSettings");
            resetSettings.Name = "resetSettings";
            resetSettings.ShadowInfo.Draw = false;
            resetSettings.StrokeInfo.Draw = false;
            resetSettings.StrokeInfo.Rounding = 3;

            resources.ApplyResources(label2, "label2");
            label2.BackColor = Color.Transparent;
            label2.Name = "label2";

            resources.ApplyResources(comboSelectChannel, "comboSelectChannel");
            comboSelectChannel.ListProperties.ColumnOnLeft = false;
            comboSelectChannel.Name = "comboSelectChannel";
            comboSelectChannel.Palette.BaseScheme = (ColorScheme)29;
            comboSelectChannel.Palette.BlendStyle = (BlendStyle)2;
            comboSelectChannel.Palette.Window = Color.FromArgb(245, 245, 245);

            errorProvider1.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            errorProvider1.ContainerControl = this;

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(resetSettings);
            Controls.Add(comboSelectChannel);
            Controls.Add(label2);
            Controls.Add(nGroupBoxEx1);
            Name = "AnalogInputsPage";
            ((ISupportInitialize)nGroupBoxEx1).EndInit();
            nGroupBoxEx1.ResumeLayout(false);
            nGroupBoxEx1.PerformLayout();
            ((ISupportInitialize)resetSettings).EndInit();
            ((ISupportInitialize)errorProvider1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

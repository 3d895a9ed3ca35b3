/*
 * Builds a wizard page that gathers analogue-input settings and writes them into the host's device
 * parameters. When the page loads, Initialize fills the channel, sensor-type and input-type
 * combos, using the "in-t" parameter count and reflection over two enums. The sensor-type handler
 * loads default signal limits into the min/max view models. StepForward validates the entered
 * values, writes the chosen sensor type and input mode into every "in-t" and "in.m" parameter, and
 * sizes MinRealValue for the chosen channels. The public properties and GetMinMaxValue expose the
 * current selections through IPageAnalogInput.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Properties;
using Owen.ProgrammableRelay.Attributes;
using System.Reflection;
using System.Linq;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.Calibrating
{
    public class PageAnaloqueInput : PageBase, IPageAnalogInput
    {
        private readonly Device _device;
        private readonly DeviceDescription _deviceDescription;
        private readonly IParameterCollection hostParameters;

        /// <summary>
        /// Stays null until StepForward succeeds, and is then replaced with a fresh all-zero array
        /// on each successful step.
        /// </summary>
        private float[] minRealValue;

        public float[] MinRealValue
        {
            get { return minRealValue; }
        }

        /// <summary>
        /// Resistor, MinSignal and MaxSignal each read the current Value of their view model and
        /// convert it to float.
        /// </summary>
        public float Resistor
        {
            get { return (float)viewResistor.Value; }
        }

        public float MinSignal
        {
            get { return (float)viewMinSignal.Value; }
        }

        public float MaxSignal
        {
            get { return (float)viewMaxSignal.Value; }
        }

        /// <summary>
        /// Cast to the int[] that Initialize stores in each channel item's Tag: every channel index
        /// for the first entry, or a single index for the others.
        /// </summary>
        public int[] Channels
        {
            get { return (int[])comboSelectChannel.SelectedItem; }
        }

        /// <summary>
        /// Cast to the EnumTypeSensor that Initialize stores as each sensor item's Tag.
        /// </summary>
        public EnumTypeSensor TypeSensor
        {
            get { return (EnumTypeSensor)comboTypeSensor.SelectedItem; }
        }

        public PageAnaloqueInput()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so that the designer controls, including
        /// resetSettings, exist before the handler is attached; the registered callback detaches
        /// that handler again.
        /// </summary>
        internal PageAnaloqueInput(IParameterCollection hostParameters, Device device, DeviceDescription deviceDescription) 
            : this()
        {
            this.hostParameters = hostParameters;

            _device = device;
            _deviceDescription = deviceDescription;

            resetSettings.Item.HyperLinkClick += Item_HyperLinkClick;

            DisposedComponent.Register(this, () =>
                                                 {
                                                     resetSettings.Item.HyperLinkClick -= Item_HyperLinkClick;
                                                 });
        }

        /// <summary>
        /// Only the "#" link is handled; any other URL throws NotSupportedException.
        /// </summary>
        void Item_HyperLinkClick(object sender, Nevron.UI.NHyperLinkEventArgs e)
        {
            if (e.Url == "#")
            {
                // Index 0 is the all-channels entry and index 1 is the second sensor item,
                // matching what Initialize selects.
                comboSelectChannel.SelectedIndex = 0;
                textTimeFilter.Text = "1";
                comboTypeSensor.SelectedIndex = 1;
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        #region Method overrides

        public override string Title
        {
            get { return Resources.String399; }
        }

        #endregion

        private ParameterViewModel viewTimeFilter;
        private ParameterViewModel viewMinSignal;
        private ParameterViewModel viewMaxSignal;
        private ParameterViewModel viewResistor;

        protected override void Initialize()
        {
            // The view models must exist before comboTypeSensor.SelectedIndex is set below,
            // because OnSelectedTypeSensor, wired to that combo, writes into viewMinSignal and
            // viewMaxSignal.
            viewTimeFilter = new ParameterViewModel(textTimeFilter, hostParameters.Parameters["f.tau"][0].Description,
                1f, 0f, 60f);
            viewMinSignal = new ParameterViewModel(textMinSignal,
                                                      Resources.String400, 0f);
            viewMaxSignal = new ParameterViewModel(textMaxSignal,
                                              Resources.String490, 0f);
            viewResistor = new ParameterViewModel(textResistor, Resources.String493, 0f);

            // The first entry covers all channels; each "in-t" parameter adds one entry. With four
            // parameters, the first entry's Tag is {0,1,2,3}, and the entries numbered 1 to 4
            // carry {0} through {3}.
            NListBoxItem listAll = new NListBoxItem(Resources.String401);
            List<int> listAllChannels = new List<int>();
            comboSelectChannel.Items.Add(listAll);
            for (int i = 0; i < hostParameters.Parameters["in-t"].Length; i++)
            {
                NListBoxItem item = new NListBoxItem(Resources.String402 + " " + (i+1).ToString());
                item.Tag = new int[] { i };
                listAllChannels.Add(i);
                comboSelectChannel.Items.Add(item);
            }
            // Assigned after the loop because only then does the list hold every channel index.
            listAll.Tag = listAllChannels.ToArray();
            comboSelectChannel.SelectedIndex = 0;

            foreach (var fieldName in Enum.GetNames(typeof(EnumTypeSensor)))
            {
                FieldInfo field = typeof(EnumTypeSensor).GetField(fieldName);
                // A field is skipped if any of its DeviceBrowsable attributes reports it as not
                // browsable for this device description.
                if (field.GetCustomAttributes(typeof(DeviceBrowsableAttribute)).Cast<DeviceBrowsableAttribute>().Any(item => !item.IsBrowsable(_deviceDescription)))
                {
                    continue;
                }

                MyDescriptionAttribute attribute =
                    (MyDescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(MyDescriptionAttribute));

                // Shows the MyDescription text when there is one, otherwise the raw field name;
                // the Tag keeps the enum value itself.
                var item = new NListBoxItem(attribute != null ? attribute.Description : fieldName);
                item.Tag = Enum.Parse (typeof(EnumTypeSensor), fieldName);

                comboTypeSensor.Items.Add(item);
            }
            // Index 1 refers to the second item left after filtering, so at least two sensor types
            // must remain visible.
            comboTypeSensor.SelectedIndex = 1;

            // These items are plain strings with no Tag. StepForward uses the selected position as
            // the enum's numeric value.
            foreach (var fieldName in Enum.GetNames(typeof(TypeInputEnum)))
            {
                FieldInfo field = typeof(TypeInputEnum).GetField(fieldName);
                MyDescriptionAttribute attribute = (MyDescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(MyDescriptionAttribute));
                comboTypeInput.Items.Add(attribute != null ? attribute.Description : field.Name);
            }
            comboTypeInput.SelectedIndex = 0;

        }


        public override bool StepForward()
        {
            // The checks short-circuit in this order, and the method returns before anything is
            // written, so a failed check leaves every parameter unchanged.
            if (!viewTimeFilter.Validate(hostParameters.Parameters["f.tau"]) 
                || !viewResistor.Validate(hostParameters.Parameters["a.res"]) 
                || !viewMinSignal.Validate()
                || !viewMaxSignal.Validate())
                {
                return false;
            }

            // Every "in-t" parameter receives the chosen sensor type as a decimal string, whatever
            // channel is selected.
            foreach (var param in hostParameters.Parameters["in-t"])
            {
                param.Value = ((int)comboTypeSensor.SelectedItem).ToString();
            }

            int[] channels = (int[])comboSelectChannel.SelectedItem;

            // Turns the selected position into the decimal string of that enum value; for example,
            // index 2 becomes "2".
            string type = Enum.Format(typeof(TypeInputEnum), comboTypeInput.SelectedIndex, "d");
            foreach (var param in hostParameters.Parameters["in.m"])
            {
                param.Value = type;
            }

            // Indexed by channel number, so sized to the highest chosen channel, with every entry 0.
            minRealValue = new float[channels.Max() + 1];

            return true;
        }


        /// <summary>
        /// Current sets limits of 4 to 20 with the minimum editable. Voltage fixes the minimum at 0
        /// by disabling its box and sets the maximum to 10. Any other sensor type leaves the labels
        /// and values as they are.
        /// </summary>
        private void OnSelectedTypeSensor(object sender, EventArgs e)
        {
            switch ((EnumTypeSensor)comboTypeSensor.SelectedItem)
            {
                case EnumTypeSensor.Current:
                    labelMinSignal.Text = Resources.String342;
                    labelMaxSignal.Text = Resources.String492;

                    textMinSignal.Enabled = true;
                    viewMinSignal.Value = 4f;
                    viewMaxSignal.Value = 20f;
                    break;
                case EnumTypeSensor.Voltage:
                    labelMinSignal.Text = Resources.String341;
                    labelMaxSignal.Text = Resources.String491;

                    textMinSignal.Enabled = false;
                    viewMinSignal.Value = 0f;
                    viewMaxSignal.Value = 10f;
                    break;
            }
        }

        /// <summary>
        /// Both limits come back as boxed floats.
        /// </summary>
        public void GetMinMaxValue(out object min, out object max)
        {
            min = viewMinSignal.Value;
            max = viewMaxSignal.Value;
        }

        #region Component Designer generated code

        private IContainer components = null;
        private NComboBox comboSelectChannel;
        private NGroupBoxEx nGroupBoxEx1;
        private NTextBox textTimeFilter;
        private Label label2;
        private Label label4;
        private Label label3;
        private NRichTextLabel resetSettings;
        private NComboBox comboTypeInput;
        private NTextBox textMinSignal;
        private Label labelMinSignal;
        private Label label1;
        private NComboBox comboTypeSensor;
        private NTextBox textMaxSignal;
        private Label labelMaxSignal;
        private NTextBox textResistor;
        private Label label5;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit dispose, then lets the base
            // class dispose the controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PageAnaloqueInput));
            comboSelectChannel = new NComboBox();
            nGroupBoxEx1 = new NGroupBoxEx();
            label1 = new Label();
            comboTypeSensor = new NComboBox();
            textMinSignal = new NTextBox();
            textMaxSignal = new NTextBox();
            labelMaxSignal = new Label();
            label4 = new Label();
            textTimeFilter = new NTextBox();
            textResistor = new NTextBox();
            labelMinSignal = new Label();
            label5 = new Label();
            label2 = new Label();
            comboTypeInput = new NComboBox();
            label3 = new Label();
            resetSettings = new NRichTextLabel();
            ((ISupportInitialize)nGroupBoxEx1).BeginInit();
            nGroupBoxEx1.SuspendLayout();
            ((ISupportInitialize)resetSettings).BeginInit();
            SuspendLayout();
            // 
            // comboSelectChannel
            // 
            resources.ApplyResources(comboSelectChannel, "comboSelectChannel");
            comboSelectChannel.ListProperties.ColumnOnLeft = false;
            comboSelectChannel.Name = "comboSelectChannel";
            comboSelectChannel.Palette.BaseScheme = (ColorScheme)29;
            comboSelectChannel.Palette.BlendStyle = (Nevron.UI.BlendStyle)2;
            comboSelectChannel.Palette.Window = System.Drawing.Color.FromArgb(245, 245, 245);
            // 
            // nGroupBoxEx1
            // 
            nGroupBoxEx1.Controls.Add(label1);
            nGroupBoxEx1.Controls.Add(comboTypeSensor);
            nGroupBoxEx1.Controls.Add(textMinSignal);
            nGroupBoxEx1.Controls.Add(textMaxSignal);
            nGroupBoxEx1.Controls.Add(labelMaxSignal);
            nGroupBoxEx1.Controls.Add(label4);
            nGroupBoxEx1.Controls.Add(textTimeFilter);
            nGroupBoxEx1.Controls.Add(textResistor);
            nGroupBoxEx1.Controls.Add(labelMinSignal);
            nGroupBoxEx1.Controls.Add(label5);
            nGroupBoxEx1.Controls.Add(label2);
            nGroupBoxEx1.Controls.Add(comboTypeInput);
            nGroupBoxEx1.FillInfo.FillStyle = (FillStyle)1;
            nGroupBoxEx1.HeaderFillInfo.FillStyle = (FillStyle)1;
            nGroupBoxEx1.HeaderItem.Padding = new Nevron.UI.NPadding(4, 0, 0, 0);
            nGroupBoxEx1.HeaderItem.Text = resources.GetString("nGroupBoxEx1.HeaderItem.Text");
            nGroupBoxEx1.HeaderShadowInfo.Draw = false;
            nGroupBoxEx1.HeaderStrokeInfo.Rounding = 4;
            resources.ApplyResources(nGroupBoxEx1, "nGroupBoxEx1");
            nGroupBoxEx1.Name = "nGroupBoxEx1";
            nGroupBoxEx1.ShadowInfo.Draw = false;
            nGroupBoxEx1.StrokeInfo.Rounding = 5;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.BackColor = System.Drawing.Color.Transparent;
            label1.Name = "label1";
            // 
            // comboTypeSensor
            // 
            comboTypeSensor.ListProperties.ColumnOnLeft = false;
            resources.ApplyResources(comboTypeSensor, "comboTypeSensor");
            comboTypeSensor.Name = "comboTypeSensor";
            comboTypeSensor.SelectedIndexChanged += OnSelectedTypeSensor;
            // 
            // textMinSignal
            // 
            resources.ApplyResources(textMinSignal, "textMinSignal");
            textMinSignal.Name = "textMinSignal";
            // 
            // textMaxSignal
            // 
            resources.ApplyResources(textMaxSignal, "textMaxSignal");
            textMaxSignal.Name = "textMaxSignal";
            // 
            // labelMaxSignal
            // 
            labelMaxSignal.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(labelMaxSignal, "labelMaxSignal");
            labelMaxSignal.Name = "labelMaxSignal";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.BackColor = System.Drawing.Color.Transparent;
            label4.Name = "label4";
            // 
            // textTimeFilter
            // 
            textTimeFilter.DisplayErrorMessage = true;
            textTimeFilter.ErrorMessage = "qwe";
            resources.ApplyResources(textTimeFilter, "textTimeFilter");
            textTimeFilter.Name = "textTimeFilter";
            // 
            // textResistor
            // 
            textResistor.DisplayErrorMessage = true;
            textResistor.ErrorMessage = "qwe";
            resources.ApplyResources(textResistor, "textResistor");
            textResistor.Name = "textResistor";
            // 
            // labelMinSignal
            // 
            labelMinSignal.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(labelMinSignal, "labelMinSignal");
            labelMinSignal.Name = "labelMinSignal";
            // 
            // label5
            // 
            label5.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // label2
            // 
            label2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // comboTypeInput
            // 
            resources.ApplyResources(comboTypeInput, "comboTypeInput");
            comboTypeInput.ListProperties.ColumnOnLeft = false;
            comboTypeInput.Name = "comboTypeInput";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.BackColor = System.Drawing.Color.Transparent;
            label3.Name = "label3";
            // 
            // resetSettings
            // 
            resources.ApplyResources(resetSettings, "resetSettings");
            resetSettings.FillInfo.Draw = false;
            resetSettings.Item.ContentAlign = System.Drawing.ContentAlignment.MiddleCenter;
            resetSettings.Name = "resetSettings";
            resetSettings.ShadowInfo.Draw = false;
            resetSettings.SizeToContent = true;
            resetSettings.StrokeInfo.Draw = false;
            resetSettings.StrokeInfo.Rounding = 3;
            // 
            // PageAnaloqueInput
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(resetSettings);
            Controls.Add(comboSelectChannel);
            Controls.Add(nGroupBoxEx1);
            Controls.Add(label3);
            Name = "PageAnaloqueInput";
            ((ISupportInitialize)nGroupBoxEx1).EndInit();
            nGroupBoxEx1.ResumeLayout(false);
            nGroupBoxEx1.PerformLayout();
            ((ISupportInitialize)resetSettings).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }

}

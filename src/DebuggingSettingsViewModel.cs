/*
 * Exposes debugging display options to a property grid as a selectable element. The background
 * toggle lives in the application configuration singleton and the format in this instance, and
 * each raises its change event only when the value actually differs. The background color passes
 * straight through to the main form and raises no event. The ShouldSerialize methods return false,
 * so none of the three values is treated as needing persistence.
 */
using Owen.ControlLibrary;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Simulation;

using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace ProgramRelayFBD
{
    public sealed class DebuggingSettingsViewModel : ISelectableElement
    {
        /// <summary>
        /// Starts at the default of FormatValue and lives only as long as this instance.
        /// </summary>
        private FormatValue _formatValue;

        public event EventHandler BackgroundValueChanged;
        public event EventHandler FormatValueChanged;

        [MyCategory(nameof(Properties.Resources.String207))]
        [MyDisplayName(nameof(Properties.Resources.String206))]
        [MyDescription(nameof(Properties.Resources.String208))]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool IsChangeBackgroundValue
        {
            get { return ConfigApplication.Instance.IsChangedBackgroundValue; }
            set
            {
                // Setting the same value again is ignored, so subscribers are not notified twice.
                if (ConfigApplication.Instance.IsChangedBackgroundValue == value)
                    return;

                ConfigApplication.Instance.IsChangedBackgroundValue = value;

                FireBackgroundValueChanged(EventArgs.Empty);
            }
        }
        private bool ShouldSerializeIsChangeBackgroundValue() { return false; }

        [MyCategory(nameof(Properties.Resources.String207))]
        [MyDisplayName(nameof(Properties.Resources.String209))]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        public ValuePropertyColor ColorBackgroundValue
        {
            // Reads and writes the main form directly, so changes made elsewhere on the form show
            // up here and no change event fires.
            get { return Program.MainForm.ColorBackgroundValue; }
            set { Program.MainForm.ColorBackgroundValue = value; }
        }
        private bool ShouldSerializeColorBackgroundValue() { return false; }

        [MyCategory(nameof(Properties.Resources.String215))]
        [MyDisplayName(nameof(Properties.Resources.String216))]
        [MyDescription(nameof(Properties.Resources.String218))]
        [TypeConverter(typeof(EnumTypeConverter))]
        public FormatValue FormatValue
        {
            get { return _formatValue; }
            set
            {
                if (_formatValue.Equals(value))
                    return;

                _formatValue = value;

                FireFormatValueChanged(EventArgs.Empty);
            }
        }
        private bool ShouldSerializeFormatValue() { return false; }

        #region Event Firers

        private void FireBackgroundValueChanged(EventArgs args)
        {
            BackgroundValueChanged?.Invoke(this, args);
        }

        private void FireFormatValueChanged(EventArgs args)
        {
            FormatValueChanged?.Invoke(this, args);
        }
        #endregion

        #region ISelectableElement Members

        /// <summary>
        /// Hidden from the property grid; returns the project title resource.
        /// </summary>
        [Browsable(false)]
        public string Title => Properties.Resources.TitleProject;

        /// <summary>
        /// The view model itself is the object whose properties are shown.
        /// </summary>
        public object GetSelectableElementProperty()
        {
            return this;
        }

        #endregion
    }

}

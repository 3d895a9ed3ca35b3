using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD
{
    /// <summary>
    /// A ViewModel for <see cref="TextBox"/>.
    /// </summary>
    public class ParameterViewModel
    {
        #region Fields
        protected TextBox editBox;
        private ValuePropertyEx valueProperty;
        private string description;
        #endregion

        #region Properties
        /// <summary>
        /// An input required value.
        /// </summary>
        public object Value
        {
            get { return valueProperty.Value; }
            set
            {
                valueProperty.Value = value;
                // A disabled box shows the DoNotUse placeholder text instead of the value, and
                // Validate skips that placeholder. A null value throws here.
                editBox.Text = ((editBox.Enabled == true) ? value.ToString() : Properties.Resources.DoNotUse);
            }
        }

        /// <summary>
        /// A minimum value.
        /// </summary>
        public object MinValue
        {
            get { return valueProperty.MinValue; }
            set { valueProperty.MinValue = value; }
        }

        /// <summary>
        /// A maximum value.
        /// </summary>
        public object MaxValue
        {
            get { return valueProperty.MaxValue; }
            set { valueProperty.MaxValue = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the new instance of the <see cref="ParameterViewModel"/> class
        /// with specified parameters.
        /// </summary>
        /// <param name="editBox">A text box for view.</param>
        /// <param name="description">A parameter description.</param>
        /// <param name="value">Required value.</param>
        /// <param name="minValue">Min value.</param>
        /// <param name="maxValue">Max value.</param>
        public ParameterViewModel(TextBox editBox,
            string description, object value, object minValue, object maxValue)
        {
            // The range is enforced by ValuePropertyEx; null min and max are passed when a
            // parameter has no limits.
            valueProperty = new ValuePropertyEx(value, minValue, maxValue);

            this.description = description;
            this.editBox = editBox;
        }

        /// <summary>
        /// Creates the new instance of the <see cref="ParameterViewModel"/> class
        /// with specified parameters.
        /// </summary>
        /// <param name="editBox">A text box for view.</param>
        /// <param name="description">A parameter description.</param>
        /// <param name="value">Required value.</param>
        public ParameterViewModel(TextBox editBox, string description, object value)
            : this(editBox, description, value, null, null)
        { }
        #endregion

        #region Methods
        /// <summary>
        /// Validates an input required value.
        /// </summary>
        /// <returns><b>True</b> - value is correct; <b>False</b> - value is incorrect.</returns>
        internal bool Validate()
        {
            // The expected type comes from the current value, so a null value makes validation
            // throw before any message is shown.
            Type type = valueProperty.Value.GetType();
            string displayType;

            try
            {
                // The same comma-to-dot rule as in ChangeValuePresenter, so a float typed with
                // either separator is accepted.
                string text = type == typeof(float) ? editBox.Text.Replace(',', '.') : editBox.Text;

                // The placeholder text of a disabled box counts as valid and is never parsed. A
                // failed SetValue is turned into OverflowException so that it reaches the same
                // message as a parse or range error.
                if (!string.Equals(text, Properties.Resources.DoNotUse, StringComparison.CurrentCulture)
                    && !valueProperty.SetValue(text))
                    throw new OverflowException(string.Empty);

                return true;
            }
            catch (FormatException)
            { }
            catch (OverflowException)
            { }

            displayType = type == typeof(float) ? "Float" : type.Name;
            // The message with limits is used only when both min and max are set; otherwise the
            // message without limits is shown.
            if (valueProperty.MinValue != null && valueProperty.MaxValue != null)
                MessageBoxEx.Show(string.Format(Properties.Resources.String318,
                    displayType, valueProperty.MinValue, valueProperty.MaxValue, description),
                    Brand.Current.AppTitle, MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation, editBox.Parent);
            else
                MessageBoxEx.Show(string.Format(Properties.Resources.String319,
                    displayType, valueProperty.MinValue, valueProperty.MaxValue, description),
                    Brand.Current.AppTitle, MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation, editBox.Parent);

            // Focus returns to the box and its text is selected so the user can retype the
            // rejected value at once.
            if (!editBox.Focused) editBox.Focus();
            editBox.SelectAll();

            return false;
        }

        /// <summary>
        /// Validates a list of input required values.
        /// </summary>
        /// <returns>
        /// <b>True</b> - values is correct; <b>False</b> - values is incorrect.
        /// </returns>
        internal bool Validate(IEnumerable<Parameter> parameters)
        {
            // Every parameter gets the raw box text, not the parsed value, and nothing is changed
            // when validation fails or the placeholder text is shown.
            if (Validate() == false) return false;
            if (string.Equals(editBox.Text, Properties.Resources.DoNotUse, StringComparison.CurrentCulture))
                return true;

            foreach (Parameter param in parameters)
                param.Value = editBox.Text;

            return true;
        }
        #endregion
    }
}

/*
 * Provides a search box with a clear button and re-raises each text change as FilterTextChanged,
 * so a binding or listener sees every edit, clearing included.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD
{
    [DefaultBindingProperty("FilterText")]
    public partial class TextFilterView : UserControl
    {
        public event EventHandler FilterTextChanged;
        public string FilterText
        {
            get { return filterNTextBox.Text; }
            set
            {
                filterNTextBox.Text = value;
            }
        }

        public TextFilterView()
        {
            InitializeComponent();

            filterNTextBox.Watermark = Properties.Resources.Search;

            clearNButton.ButtonProperties.TooltipInfo.ContentText = Properties.Resources.ClearFilterVariablesButtonTooltip;
            clearNButton.ButtonProperties.TooltipInfo.CanDisplay = true;
        }

        private void clearNButton_Click(object sender, EventArgs e)
        {
            // An empty filter leaves nothing to clear; otherwise emptying the text raises
            // FilterTextChanged through the box's TextChanged handler.
            if (string.IsNullOrEmpty(FilterText))
            {
                return;
            }

            FilterText = string.Empty;
        }

        private void filterNTextBox_TextChanged(object sender, EventArgs e)
        {
            FilterTextChanged?.Invoke(this, EventArgs.Empty);
        }

        private void filterFlowLayoutPanel_Resize(object sender, EventArgs e)
        {
            var controlsWidth = clearNButton.Width;
            // The text box width is the panel width minus the button and 20 pixels, capped at 200:
            // with a 22-wide button, 300 − 22 − 20 = 258 gives 200, while a 150-wide panel gives
            // 108.
            var desiredWidth = filterFlowLayoutPanel.Width - controlsWidth - 20;

            filterFlowLayoutPanel.SuspendLayout();

            filterNTextBox.Width = desiredWidth >= 200 ? 200 : desiredWidth;
            filterFlowLayoutPanel.ResumeLayout();
        }
    }
}

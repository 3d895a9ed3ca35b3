/*
 * A modal dialog that edits a key file's name and key value through two-way bindings to a view
 * model, and saves the file on OK. Every keystroke goes into the view model at once, so both the
 * Generate button and the save see the text exactly as typed. OK does not close the form by
 * itself: the dialog closes with OK only when SaveKeyFileToDirectory succeeds. A listed failure is
 * reported in a message box, and the dialog stays open for correction. Cancel closes without
 * saving.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    /// <summary>
    /// Создание файла ключа защиты программы: имя файла и значение ключа (шестнадцатеричное), которое можно
    /// сгенерировать. По "OK" файл записывается в папку ключей проектов.
    /// </summary>
    public sealed class KeyFileView : Form
    {
        private readonly KeyFileViewModel _viewModel;

        public KeyFileView(KeyFileViewModel viewModel)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

            Text = Resources.KeyParameterDescription;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 150);

            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 2, Padding = new Padding(8) };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

            var fileName = new TextBox { Dock = DockStyle.Fill };
            fileName.DataBindings.Add(nameof(TextBox.Text), _viewModel, nameof(KeyFileViewModel.KeyFileName), false, DataSourceUpdateMode.OnPropertyChanged);
            // Letters typed are lowered and the text stops at 8 characters. Checking the value is
            // left to the save, whose FormatException and OverflowException are among those caught
            // in OnOkClick.
            var keyValue = new TextBox { Dock = DockStyle.Fill, CharacterCasing = CharacterCasing.Lower, MaxLength = 8 };
            keyValue.DataBindings.Add(nameof(TextBox.Text), _viewModel, nameof(KeyFileViewModel.KeyValue), false, DataSourceUpdateMode.OnPropertyChanged);
            var generate = new Button { Text = Resources.KeyAutogeneration, AutoSize = true };
            // The button only calls the view model; what it produces reaches the text box through
            // the binding on KeyValue.
            generate.Click += (sender, e) => _viewModel.AutoGenerateKey();

            layout.Controls.Add(new Label { Text = Resources.KeyFilePath, AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            layout.Controls.Add(fileName, 1, 0);
            layout.Controls.Add(new Label { Text = Resources.KeyParameterDescription, AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            layout.Controls.Add(keyValue, 1, 1);
            layout.Controls.Add(generate, 2, 1);

            // No DialogResult on this button, unlike Cancel, because a DialogResult here would
            // close the form even when saving fails.
            var ok = new Button { Text = "OK", Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            ok.Click += OnOkClick;
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            cancel.Location = new Point(ClientSize.Width - cancel.Width - 12, 8);
            // Cancel sits 12 pixels from the right edge and OK sits 8 pixels to its left; both are
            // anchored right, so they keep that spacing.
            ok.Location = new Point(cancel.Left - ok.Width - 8, 8);
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 40, Width = ClientSize.Width };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);

            Controls.Add(layout);
            Controls.Add(buttons);
            // Enter runs the same save as clicking OK; Escape closes the dialog as Cancel does.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Exceptions of types other than those in the filter are not caught here and leave the
        /// click handler.
        /// </summary>
        private void OnOkClick(object sender, EventArgs e)
        {
            try
            {
                _viewModel.SaveKeyFileToDirectory(Brand.Current.ProjectKeysPath);
                DialogResult = DialogResult.OK;
            }
            catch (Exception exception) when (exception is InvalidOperationException || exception is FormatException
                || exception is OverflowException || exception is ArgumentNullException || exception is System.IO.IOException
                || exception is UnauthorizedAccessException)
            {
                // The resource text and the exception's own message go on separate lines, and the
                // message box is owned by this form.
                MessageBoxEx.Show(Resources.KeyFileNotSaved + Environment.NewLine + exception.Message, Brand.Current.AppTitle,
                    MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
        }
    }
}

/*
 * A dialog that shows what its view model finds in an update check. The check starts on Load, and
 * each row the view model raises through RowCreated is appended to the grid. The status label
 * follows CheckUpdateAction through PropertyChanged. Clicking a link cell passes that cell's Tag
 * to ShowPageInBrowser. The install button passes the one selected row to InstallUpdate, then
 * closes the dialog when the view model reports that the program must close.
 */
using System;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Views
{
    /// <summary>
    /// Looks for new releases and critical updates of the program when it opens and lists those found: a chosen one
    /// is installed, and a row's link shows the history of its version.
    /// </summary>
    internal sealed class CheckUpdatesView : Form
    {
        private readonly CheckUpdatesViewModel _viewModel;
        private readonly DataGridView _updates;
        private readonly Label _action;

        public CheckUpdatesView(CheckUpdatesViewModel viewModel)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            Text = Resources.SoftUpdate;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            Width = 480;
            Height = 260;

            _updates = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                ColumnHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            // The three columns have no headers or names, and only the third is a link column, so
            // only clicks on the third cell of a row reach OnCellContentClick's browser call.
            _updates.Columns.Add(new DataGridViewTextBoxColumn());
            _updates.Columns.Add(new DataGridViewTextBoxColumn());
            _updates.Columns.Add(new DataGridViewLinkColumn());
            _updates.CellContentClick += OnCellContentClick;

            _action = new Label { Dock = DockStyle.Top, Height = 24, Text = Resources.ChooseUpdate };
            var install = new Button { Text = Resources.InstallUpdate, AutoSize = true, Dock = DockStyle.Right };
            install.Click += OnInstallClick;
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 32, Padding = new Padding(4) };
            buttons.Controls.Add(install);

            // The Fill grid is added first, so WinForms docks the top label and the bottom panel
            // before it, and the grid takes only the space left between them.
            Controls.Add(_updates);
            Controls.Add(_action);
            Controls.Add(buttons);

            // The handler changes the grid directly, so WinForms requires the view model to raise
            // RowCreated on the UI thread.
            _viewModel.RowCreated += (_, row) => _updates.Rows.Add(row);
            // Any property change refreshes the label, whichever property it was. A null or empty
            // CheckUpdateAction falls back to the ChooseUpdate prompt shown at start.
            _viewModel.PropertyChanged += (_, _) => _action.Text = string.IsNullOrEmpty(_viewModel.CheckUpdateAction)
                ? Resources.ChooseUpdate
                : _viewModel.CheckUpdateAction;
            // The check starts only on Load, after both handlers above are attached, so every row
            // and status it raises reaches the form.
            Load += (_, _) => _viewModel.CheckUpdates();
        }

        private void OnCellContentClick(object? sender, DataGridViewCellEventArgs e)
        {
            // Header clicks give a RowIndex of -1 and are skipped, and text cells fail the type
            // test. A non-null Tag that is not a string makes the cast throw.
            if (e.RowIndex >= 0 && _updates.Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewLinkCell link)
                _viewModel.ShowPageInBrowser((string)link.Tag);
        }

        /// <summary>Installs the chosen update; when the program has to close for it, the dialog closes first.</summary>
        private void OnInstallClick(object? sender, EventArgs e)
        {
            // With no row selected the click does nothing. MultiSelect is off, so SelectedRows
            // holds at most one row.
            if (_updates.SelectedRows.Count == 0)
                return;
            _viewModel.InstallUpdate(_updates.SelectedRows[0]);
            // The flag is read right after InstallUpdate returns, so the view model must set it
            // before returning.
            if (_viewModel.IsNeedCloseApplication)
                Close();
        }
    }
}

/*
 * First page of the analog output calibration wizard, where the user picks an output type and
 * either one channel or all channels. StepForward passes both to the presenter, which prepares the
 * device and supplies the calibration pages appended after this one. Going back to this page
 * removes those pages again. If preparation fails, the presenter restores default values and the
 * wizard is finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

namespace ProgramRelayFBD.Calibrating.PRMx3.Views
{
    public partial class AnalogOutputsPage : PageBaseDynamic
    {
        private readonly AnalogOutputsPresenter _presenter;

        public override string Title => Properties.Resources.String399;

        private AnalogOutputsPage()
        {
            InitializeComponent();
        }

        public AnalogOutputsPage(AnalogOutputsPresenter presenter) : this()
        {
            // The designer part of this class never creates components, so a container is made
            // here for Dispose to release.
            components = new System.ComponentModel.Container();
            _presenter = presenter;

            // Output types come from the presenter and are added in its order; Initialize selects
            // the first.
            var targets = presenter.GetOutputSignalListItems();
            foreach (var target in targets)
            {
                comboTypeSensor.Items.Add(target);
            }
        }

        protected override void Initialize()
        {
            // The all-channels entry is placed first, and its Tag later receives every channel
            // index.
            var comboSelectChannelListTargetsAll = new NListBoxItem(Properties.Resources.String401);
            var tag = new List<int>();

            comboSelectChannel.Items.Add(comboSelectChannelListTargetsAll);
            for (var i = 0; i < _presenter.AnalogOutputCount; i++)
            {
                // Each channel item is shown one-based but tagged with its zero-based index, so
                // index 0 appears as channel 1 with Tag {0}.
                var item = new NListBoxItem($@"{Properties.Resources.String402} {i + 1}")
                {
                    Tag = new[] { i }
                };

                tag.Add(i);
                comboSelectChannel.Items.Add(item);
            }

            // With three outputs the first entry's Tag becomes {0, 1, 2}; with zero outputs it is
            // an empty array.
            comboSelectChannelListTargetsAll.Tag = tag.ToArray();

            // Index 0 selects the all-channels entry by default.
            comboSelectChannel.SelectedIndex = 0;
            comboTypeSensor.SelectedIndex = 0;
        }

        public override void OnCancel()
        {
        }

        public override void OnGoingToPrevious()
        {
            // Every page after this one in the wizard list is removed, so choosing again does not
            // stack a second set of calibration pages.
            RemovePagesFromWizard(Wizard.Pages.SkipWhile(p => p != this).Skip(1).ToList());

            _wizard.SetVisibleCancelButton(true);
            _wizard.SetVisibleNextButton(true);
            _wizard.SetVisiblePrevButton(true);
        }

        public override bool StepForward()
        {
            var selectedChannel = (int[])comboSelectChannel.SelectedItem;
            var type = (TypeOutputEnum)comboTypeSensor.SelectedItem;

            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Preparation runs before the pages are built; if either step throws
                // ArgumentException or InvalidOperationException, a message is shown and the page
                // does not advance.
                _presenter.PrepareToCalibration(selectedChannel, type);
                AddPagesToWizard(_presenter.GetCalibrationPages(selectedChannel, type));
                return true;
            }
            catch (ArgumentException ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle,
                    MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
            catch (InvalidOperationException ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle,
                    MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

            // Reached only after a failure: default values are restored, and the wizard is
            // finished even if restoring throws.
            try
            {
                _presenter.RestoreDefaultValues();
            }
            catch (InvalidOperationException ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle,
                    MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
            finally
            {
                Wizard.Finish(null);
            }

            return false;
        }
    }
}

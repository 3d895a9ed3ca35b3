/*
 * Drives a sequence of pages. It shows one page at a time in the content panel and moves forward
 * or back past pages that ask to be skipped. Each page can veto moving forward or finishing by
 * returning false or by throwing. Moving forward hands the current page's Tag to the next page, so
 * data flows from page to page, starting from the device description given to the constructor.
 * Pages reach back through their Wizard property to change the buttons, add pages at the end, or
 * remove any page but the current one. The form owns the pages and disposes them when it closes,
 * or at once when they are removed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Окно мастера (калибровки прибора): показывает страницы по очереди, пропуская те, что просят их пропустить.
    /// Страница решает, можно ли идти дальше или закончить; страницы могут добавлять и убирать следующие за ними.
    /// </summary>
    public sealed class WizardForm : Form, IWizard, IWizardDynamic
    {
        /// <summary>
        /// Held in display order; _current and the navigation methods all work with indices into
        /// this list.
        /// </summary>
        private readonly List<IWizardPage> _pages;
        private readonly Label _title;
        private readonly Panel _content;
        private readonly Button _previous;
        private readonly Button _next;
        private readonly Button _finish;
        private readonly Button _cancel;
        private readonly Button _repeat;
        /// <summary>
        /// Stays -1 until OnShown shows the first page; it is kept pointing at the same page when
        /// earlier pages are removed.
        /// </summary>
        private int _current = -1;

        public WizardForm(IEnumerable<IWizardPage> pages, DeviceDescription description)
        {
            // A copy, so adding or removing pages never changes the collection the caller passed.
            _pages = new List<IWizardPage>(pages ?? throw new ArgumentNullException(nameof(pages)));

            Text = description == null ? Brand.Current.AppTitle : Brand.Current.AppTitle + " - " + description.Name;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(560, 420);

            _title = new Label { Dock = DockStyle.Top, Height = 32, Padding = new Padding(8, 0, 8, 0), TextAlign = ContentAlignment.MiddleLeft };
            _title.Font = new Font(_title.Font, FontStyle.Bold);
            _content = new Panel { Dock = DockStyle.Fill };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
            _cancel = new Button { Text = "Cancel", AutoSize = true };
            _finish = new Button { Text = "Finish", AutoSize = true };
            _next = new Button { Text = "Next >", AutoSize = true };
            _previous = new Button { Text = "< Back", AutoSize = true };
            _repeat = new Button { Text = "Repeat", AutoSize = true, Visible = false };
            // With right-to-left flow the first control added sits rightmost: Cancel, then Finish,
            // Next and Back, with Repeat at the left.
            buttons.Controls.AddRange(new Control[] { _cancel, _finish, _next, _previous, _repeat });

            _cancel.Click += (sender, e) => OnCancelClick();
            _finish.Click += (sender, e) => OnFinishClick();
            _next.Click += (sender, e) => FireWizardNext();
            _previous.Click += (sender, e) => GoToPrevious();
            _repeat.Click += (sender, e) => Repeat();

            Controls.Add(_content);
            Controls.Add(_title);
            Controls.Add(buttons);
            CancelButton = _cancel;

            // The pages given find the device they calibrate in their Tag.
            foreach (var page in _pages)
            {
                page.Wizard = this;
                page.Tag = description;
            }
        }

        #region IWizard

        public IWin32Window Window => this;

        public List<IWizardPage> Pages => _pages;

        /// <summary>
        /// False before any page is shown. Because the last page is never skipped, this is true
        /// only when no page at all follows the current one.
        /// </summary>
        public bool IsFinishPage => _current >= 0 && NextIndex(_current) < 0;

        /// <summary>
        /// With checkPage false the page's StepForward is not asked. With no current page, a
        /// refusal, or no next page, the method returns without moving.
        /// </summary>
        public void FireWizardNext(bool checkPage = true)
        {
            var page = CurrentPage;
            if (page == null)
                return;
            if (checkPage && !Ask(page.StepForward))
                return;
            var next = NextIndex(_current);
            if (next < 0)
                return;
            page.OnGoingToNext();
            // A page hands what it leaves in its Tag on to the next one (the device, the measured point, ...).
            _pages[next].Tag = page.Tag;
            // The page arrived at takes what it was handed (OnGoneToNext) before it starts its work (Activate).
            ShowPage(next, _pages[next].OnGoneToNext);
        }

        /// <summary>
        /// The result is stored in the form's Tag, where the caller reads it after the dialog
        /// closes.
        /// </summary>
        public void Finish(object result = null)
        {
            Tag = result;
            DialogResult = DialogResult.OK;
            Close();
        }

        public void SetFinish(bool isFinish) => _finish.Enabled = isFinish;

        public void ShowFinishOnly(bool finishOnly) => ShowOnly(_finish, finishOnly);

        public void ShowCancelOnly(bool cancelOnly) => ShowOnly(_cancel, cancelOnly);

        public void SetVisiblePrevButton(bool visible) => _previous.Visible = visible;

        public void SetVisibleNextButton(bool visible) => _next.Visible = visible;

        public void SetVisibleCancelButton(bool visible) => _cancel.Visible = visible;

        public void SetVisibleRepeatButton(bool visible) => _repeat.Visible = visible;

        #endregion

        #region IWizardDynamic

        /// <summary>
        /// Added pages go to the end and get no Tag here; they receive one when FireWizardNext
        /// reaches them.
        /// </summary>
        public void AddPages(IEnumerable<IWizardPage> pages)
        {
            foreach (var page in pages)
            {
                page.Wizard = this;
                _pages.Add(page);
            }
            UpdateButtons();
        }

        public void RemovePages(IEnumerable<IWizardPage> pages)
        {
            // Iterates over a copy, so a sequence taken over _pages itself still works while items
            // are removed. Example: with pages A, B, C, D and C current at index 2, removing A
            // moves C to index 1, and _current follows it to 1.
            foreach (var page in pages.ToList())
            {
                var index = _pages.IndexOf(page);
                // Unknown pages and the current page are passed over, so the page on screen is
                // never removed or disposed.
                if (index < 0 || index == _current)
                    continue;
                _pages.RemoveAt(index);
                if (index < _current)
                    _current--;
                page.Dispose();
            }
            UpdateButtons();
        }

        public void RemoveAllPagesAfter(IWizardPage page)
        {
            var index = _pages.IndexOf(page);
            if (index < 0)
                return;
            // Does nothing when the given page is not in the wizard.
            RemovePages(_pages.Skip(index + 1).ToList());
        }

        #endregion

        private IWizardPage CurrentPage => _current >= 0 && _current < _pages.Count ? _pages[_current] : null;

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            var first = NextIndex(-1);
            // With no pages at all, nothing is shown and _current stays -1.
            if (first >= 0)
                ShowPage(first);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Every page still in the list is disposed, whether the wizard finished or was
            // cancelled.
            foreach (var page in _pages)
                page.Dispose();
        }

        /// <summary>
        /// The page after the given one, passing by those that ask to be skipped on the way to another: the last page,
        /// where the wizard finishes, is always shown.
        /// </summary>
        private int NextIndex(int from)
        {
            for (var i = from + 1; i < _pages.Count; i++)
            {
                // Example: from A with pages A, B (skip), C (skip), B is passed over and C is
                // returned because it is the last page.
                if (!_pages[i].IsSkip || i == _pages.Count - 1)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Unlike NextIndex, no page is exempt here: if all earlier pages are skipped, it returns
        /// -1 and Back is disabled.
        /// </summary>
        private int PreviousIndex(int from)
        {
            for (var i = from - 1; i >= 0; i--)
            {
                if (!_pages[i].IsSkip)
                    return i;
            }
            return -1;
        }

        private void ShowPage(int index, Action arrived = null)
        {
            _current = index;
            var page = _pages[index];
            // Clearing only detaches the previous page's control; that control is disposed with
            // the pages when the form closes.
            _content.Controls.Clear();
            if (page is Control control)
            {
                control.Dock = DockStyle.Fill;
                _content.Controls.Add(control);
            }
            _title.Text = page.Title;
            // Finish is re-enabled for every page shown, before Activate, which may disable it
            // again through SetFinish.
            _finish.Enabled = true;
            UpdateButtons();
            arrived?.Invoke();
            page.Activate();
        }

        private void UpdateButtons()
        {
            _previous.Enabled = PreviousIndex(_current) >= 0;
            _next.Enabled = NextIndex(_current) >= 0;
        }

        private void GoToPrevious()
        {
            var previous = PreviousIndex(_current);
            if (previous < 0)
                return;
            // Going back asks the page nothing and hands on no Tag, so the earlier page keeps the
            // Tag it already had.
            CurrentPage?.OnGoingToPrevious();
            ShowPage(previous);
        }

        /// <summary>
        /// Starts the wizard again from its first page.
        /// </summary>
        private void Repeat()
        {
            // Shows again all four navigation buttons that ShowFinishOnly or ShowCancelOnly may
            // have hidden; the Tags of the pages stay as they were.
            _repeat.Visible = false;
            ShowOnly(_finish, false);
            var first = NextIndex(-1);
            if (first >= 0)
                ShowPage(first);
        }

        private void OnFinishClick()
        {
            var page = CurrentPage;
            if (page != null && !Ask(page.Finish))
                return;
            // The form's own Tag is passed, so the result is whatever the form's Tag already
            // holds.
            Finish(Tag);
        }

        /// <summary>
        /// Takes a page's step; a page refuses it by throwing its message (InvalidOperationException), which is shown
        /// here as the pages show theirs, and the wizard stays on the page.
        /// </summary>
        private bool Ask(Func<bool> step)
        {
            try
            {
                return step();
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException is turned into a refusal; any other exception
                // thrown by the step propagates.
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this, null);
                return false;
            }
        }

        private void OnCancelClick()
        {
            // The page is told before the dialog result is set; Escape also reaches here because
            // _cancel is the CancelButton.
            CurrentPage?.OnCancel();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void ShowOnly(Button button, bool only)
        {
            // With only false, all four buttons are made visible; Repeat is never changed here.
            foreach (var item in new[] { _previous, _next, _finish, _cancel })
                item.Visible = !only || item == button;
        }
    }
}

/*
 * Progress dialog shown while a long programming operation runs through IProgrammingView. The
 * worker reports progress through SetProgressValue, and those updates are posted to the
 * SynchronizationContext captured when the form was built. The Cancel button cancels the token
 * source the caller passed in, and that caller observes it through CancellationToken.
 */
using Nevron.UI.WinForm.Controls;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD
{
    public class ProgrammingForm : NForm, IProgrammingView
    {
        private readonly CancellationTokenSource _cancellationTokenSource;

        private readonly SynchronizationContext _syncContext;

        private IContainer components = null;

        private NButton buttonCancel;

        private NProgressBar progressProgramming;

        public Form Window
        {
            get { return this; }
        }

        public CancellationToken CancellationToken
        {
            get { return _cancellationTokenSource.Token; }

        }

        public ProgrammingForm(CancellationTokenSource cancellationTokenSource)
        {
            InitializeComponent();
            _cancellationTokenSource = cancellationTokenSource;

            // Captured on the constructing thread, so the form must be created on the UI thread
            // for the posts below to reach it.
            _syncContext = SynchronizationContext.Current;
        }

        public void SetMaximumProgress(Int32 value)
        {
            // Set directly rather than posted, unlike the value and text.
            progressProgramming.Properties.Maximum = value;
        }

        private void OnCancel(object sender, EventArgs e)
        {
            this._cancellationTokenSource.Cancel();
        }

        public void SetProgressValue(Int32 value, string message)
        {
            NProgressBarProperties proBarProperties = this.progressProgramming.Properties;
            // The text is posted only when it changes, which avoids queuing redundant UI updates.
            // The comparison reads the current text on the calling thread.
            if (!String.Equals(message, proBarProperties.Text, StringComparison.CurrentCulture))
            {
                _syncContext.Post(
                    delegate { proBarProperties.Text = message; },
                    null);
            }
            SetProgressValue(value);
        }

        public void SetProgressValue(Int32 value)
        {
            // Values outside 0..Maximum are dropped without any error.
            if ((value >= 0) && (value <= progressProgramming.Properties.Maximum))
            {
                _syncContext.Post(
                    delegate { progressProgramming.Properties.Value = value; },
                    null);
            }
        }

        public void StartMarqueeProgress()
        {
        }

        public void Close(DialogResult result)
        {
            // None leaves the form's existing DialogResult as it is.
            if (result != DialogResult.None)
            {
                base.DialogResult = result;
            }

            this.Close();
        }

        public void SubscribeToLoadEvent(EventHandler loadEventHandler)
        {
            this.Load += loadEventHandler;
            // Unhooks the handler when the form is disposed.
            Disposed += (s, a) => this.Load -= loadEventHandler;
        }

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
            {
                System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(ProgrammingForm));

                buttonCancel = new NButton();
                progressProgramming = new NProgressBar();
                SuspendLayout();

                resources.ApplyResources(buttonCancel, "buttonCancel");
                buttonCancel.Name = "buttonCancel";
                buttonCancel.UseVisualStyleBackColor = false;
                buttonCancel.Click += OnCancel;

                resources.ApplyResources(progressProgramming, "progressProgramming");

                progressProgramming.Name = "progressProgramming";
                progressProgramming.Properties.ShowText = true;
                progressProgramming.Properties.Style = (Nevron.UI.WinForm.Controls.ProgressBarStyle)1;
                progressProgramming.Properties.Text = " ";


                resources.ApplyResources(this, "$this");
                this.AutoScaleMode = AutoScaleMode.Font;
                this.ControlBox = false;
                this.Controls.Add(this.progressProgramming);
                this.Controls.Add(this.buttonCancel);

                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;

                this.Name = "ProgrammingForm";
                this.ShowIcon = false;
                this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }

        DialogResult IProgrammingView.ShowDialog(IWin32Window owner)
        {
            return base.ShowDialog(owner);
        }
    }
}

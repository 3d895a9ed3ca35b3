/*
 * Shows one user calibration step as a wizard page and runs that step's action when the user moves
 * on. OnGoingToNext starts the action on a background task and at once opens a countdown dialog
 * whose length comes from the filter time. Only a failed action reports back, posted to the UI
 * thread, where it leads to a retry, a finished wizard or a closed wizard. The page never finishes
 * the wizard itself: Activate turns the finish button off and Finish returns false.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AQteck.MessageBox;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;


using TaskDialogProgressType = Nevron.UI.WinForm.Controls.TaskDialogProgressType;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Views
{
    public class InfoPage : UserControl, IWizardPage
    {
        private readonly Action _calibrationAction;
        private readonly float _filterTime;
        private readonly Action _cancelCalibration;

        public InfoPage()
        {
           InitializeComponent();
        }
        public InfoPage(Action step, string description, int currentStepNumber, 
                int totalSteps, float filterTime, Action cancelCalibration)
            :this()
        {            
            _calibrationAction = step;
            _filterTime = filterTime;
            _cancelCalibration = cancelCalibration;
            // Line breaks become <br/> tags so the rich text label shows the description on
            // separate lines.
            _calibrationActionDescription.Text = description.Replace(Environment.NewLine, "<br/>");
            _actionTitle.Text = Resources.Calibration_MeasureUserStepTitle;
            _groupBox.HeaderItem.Text = string.Format(Resources.Calibration_InputMeasureStep, currentStepNumber, totalSteps);
        }

        public string Title 
        { 
            get { return Resources.Calibration_InputMeasureTitle; } 
        }

        public IWizard Wizard
        {
            get; set;
        }

        public bool IsSkip
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Explicit implementation that maps the interface's Tag onto the control's own Tag.
        /// </summary>
        object IWizardPage.Tag
        {
            get { return base.Tag; }
            set { base.Tag = value; }
        }

        public void Activate()
        {
            Wizard.SetFinish(false);
        }

        public bool Finish()
        {
            return false;
        }

        /// <summary>
        /// Only these three exception types are shown as a message; any other exception thrown by
        /// the cancel action leaves this method.
        /// </summary>
        public void OnCancel()
        {
            try
            {
                _cancelCalibration();
            }
            catch (InvalidOperationException ex)
            {
                MessageBoxEx.Show(ex.Message, Resources.Calibration_InputMeasureTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
            }
            catch (UnauthorizedAccessException e)
            {
                MessageBoxEx.Show(e.Message, Resources.Calibration_InputMeasureTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
            }
            catch (System.IO.IOException e)
            {
                MessageBoxEx.Show(e.Message, Resources.Calibration_InputMeasureTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
            }
        }

        public void OnGoingToNext()
        {
            // Captured on the UI thread before the task starts, so the fault handler can post back
            // to it.
            var context = SynchronizationContext.Current;

            // The continuation runs only when the action faults; a successful action leaves
            // nothing to do here, and the wait dialog ends on its own timer.
            var _ = Task.Run(() => { _calibrationAction(); })
                .ContinueWith(t =>
                {
                    context.Post((a) =>
                    {
                        var ex = t.Exception.InnerException;
                        var expectedException = ex as CalibrationException;
                        if (expectedException != null)
                        {                            
                            using (CalibrationValidationErrorForm form = new CalibrationValidationErrorForm(expectedException.Message))
                            {
                                // Cancel on the validation form runs the same step again, which
                                // also opens a new wait dialog.
                                if (form.ShowDialog() == DialogResult.Cancel)
                                {
                                    OnGoingToNext();
                                }
                            }
                            return;
                        }
                        var _ioException = ex as System.IO.IOException;
                        if (_ioException != null)
                        {                                                        
                            ConnectionExceptionHandling(_ioException);
                            return;
                        }
                        var _unException = ex as UnauthorizedAccessException;
                        if (_unException != null)
                        {                                                    
                            ConnectionExceptionHandling(_unException);
                            return;
                        }
                        // Any other failure is shown and the wizard is closed.
                        MessageBox.Show(t.Exception.InnerException.Message);
                        Wizard.Close();
                    }, null);
                }, TaskContinuationOptions.OnlyOnFaulted);            

            // Started right after the task, not after it completes, so the countdown length does
            // not depend on how long the action takes.
            ShowWaitTimeDialog();
        }

        private void ConnectionExceptionHandling(Exception e)
        {
            // A Cancel result finishes the wizard with null; any other result retries the step
            // through OnGoingToNext.
            if(MessageBoxEx.ShowWithButtonUserCaptions(e.Message + "<br/><br/>"+ Resources.Calibration_ConnectionErrorRetry,
                Resources.String381,Resources.RetryButton,Resources.Calibration_CloseCalibration,OwenSystemImages.Exclamation) == DialogResult.Cancel)                    
            {
                Wizard.Finish(null);
                return;
            }
            OnGoingToNext();            
        }

        private void ShowWaitTimeDialog()
        {
            // Wait time in milliseconds. A filter time of 2 gives 8000, counted down in 1000 ms
            // ticks from 8000 through 0, so nine updates show 8 down to 0 seconds.
            var waitTime = 4000 * _filterTime;            
            var dlg = CreateWaitTimeDialog();
            var context = SynchronizationContext.Current;

            Task.Run(() =>
            {                               
                while (waitTime >= 0)
                {
                    // Copied per pass so each posted update shows its own value rather than the
                    // later, decremented one.
                    var time = waitTime;
                    context.Post(a =>
                    {
                        // The cast applies before the division, so only whole seconds are shown.
                        dlg.Content.Text = $"{Resources.String392} {((int)time / 1000)} {Resources.String129}.";
                        
                    }, null);
                    System.Threading.Thread.Sleep(1000);
                    waitTime -= 1000;
                }
                // The countdown task presses the single hidden user button on the UI thread. With
                // no predefined buttons and cancelling disabled, the user has no button of their
                // own.
                context.Post(a => { dlg.UserButtons.First().PerformClick(); }, null);                
            });
            dlg.Show();
        }

        private NTaskDialog CreateWaitTimeDialog()
        {
            var dlg = new NTaskDialog {PreferredWidth = 400, DisplayPosition = Nevron.UI.WinForm.Controls.TaskDialogDisplayPosition.AbsoluteCenter, Title = Resources.String382,Cancelable = false};
            dlg.Content.Image = Resources.tunning.ToBitmap();
            dlg.Content.ImageSize = new Nevron.GraphicsCore.NSize(32, 32);
            dlg.ProgressType = TaskDialogProgressType.Marquee;
            dlg.MarqueeProgress.RepeatInterval = 15;
            dlg.MarqueeProgress.Start();
            // One invisible button gives the countdown task something to press.
            dlg.UserButtons = new[] { new NPushButtonElement { Visible = false} };
            dlg.PredefinedButtons = TaskDialogButtons.None;
            return dlg;            
        }

        /// <summary>
        /// Nothing to undo when going back; the step's action only runs on the way forward.
        /// </summary>
        public void OnGoingToPrevious()
        {
        }

        public void OnGoneToNext()
        {            
        }

        public bool StepForward()
        {
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer-generated layout: a padded panel filling the control holds a group box, which
        /// holds the bold title label and the rich text description.
        /// </summary>
        private void InitializeComponent()
        {
            this._calibrationActionDescription = new Nevron.UI.WinForm.Controls.NRichTextLabel();
            this._groupBox = new Nevron.UI.WinForm.Controls.NGroupBoxEx();
            this._actionTitle = new System.Windows.Forms.Label();
            this._panel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this._calibrationActionDescription)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._groupBox)).BeginInit();
            this._groupBox.SuspendLayout();
            this._panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _calibrationActionDescription
            // 
            this._calibrationActionDescription.FillInfo.Draw = false;
            this._calibrationActionDescription.Item.ContentAlign = System.Drawing.ContentAlignment.TopLeft;
            this._calibrationActionDescription.Location = new System.Drawing.Point(41, 65);
            this._calibrationActionDescription.Name = "_calibrationActionDescription";
            this._calibrationActionDescription.ShadowInfo.Draw = false;
            this._calibrationActionDescription.Size = new System.Drawing.Size(347, 81);
            this._calibrationActionDescription.StrokeInfo.Draw = false;
            this._calibrationActionDescription.TabIndex = 0;
            // 
            // _groupBox
            // 
            this._groupBox.Controls.Add(this._actionTitle);
            this._groupBox.Controls.Add(this._calibrationActionDescription);
            this._groupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._groupBox.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Transparent;
            this._groupBox.HeaderFillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Transparent;
            this._groupBox.HeaderItem.Text = "NGroupBoxEx";
            this._groupBox.HeaderShadowInfo.Draw = false;
            this._groupBox.Location = new System.Drawing.Point(10, 10);
            this._groupBox.Name = "_groupBox";
            this._groupBox.ShadowInfo.Draw = false;
            this._groupBox.Size = new System.Drawing.Size(420, 155);
            this._groupBox.TabIndex = 1;
            // 
            // _actionTitle
            // 
            this._actionTitle.AutoSize = true;
            this._actionTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._actionTitle.Location = new System.Drawing.Point(28, 36);
            this._actionTitle.Name = "_actionTitle";
            this._actionTitle.Size = new System.Drawing.Size(43, 17);
            this._actionTitle.TabIndex = 2;
            this._actionTitle.Text = "label";
            // 
            // _panel
            // 
            this._panel.Controls.Add(this._groupBox);
            this._panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._panel.Location = new System.Drawing.Point(0, 0);
            this._panel.Name = "_panel";
            this._panel.Padding = new System.Windows.Forms.Padding(10);
            this._panel.Size = new System.Drawing.Size(440, 175);
            this._panel.TabIndex = 3;
            // 
            // InfoPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._panel);
            this.Name = "InfoPage";
            this.Size = new System.Drawing.Size(440, 175);
            ((System.ComponentModel.ISupportInitialize)(this._calibrationActionDescription)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._groupBox)).EndInit();
            this._groupBox.ResumeLayout(false);
            this._groupBox.PerformLayout();
            this._panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Designer-owned container, disposed in Dispose when not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private NRichTextLabel _calibrationActionDescription;
        private NGroupBoxEx _groupBox;
        private Label _actionTitle;
        private System.Windows.Forms.Panel _panel;
    }
}

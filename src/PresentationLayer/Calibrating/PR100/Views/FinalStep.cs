/*
 * Last wizard page of the calibration flow: it shows a message built around the device model name
 * and, on Finish, runs the supplied calibration actions in order. The wizard drives it through
 * IWizardPage, and only Finish and OnCancel do work; the other hooks are empty, and StepForward
 * always allows moving on. If any action throws, the remaining actions are skipped, a message is
 * shown, and then the cancel and on-error restore callbacks run. OnCancel runs only the cancel
 * callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using AQteck.MessageBox;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Views
{
    public class FinalStep : UserControl, IWizardPage
    {
        /// <summary>
        /// Enumerated afresh on each Finish call; actions after one that throws are not run in that
        /// call.
        /// </summary>
        private readonly IEnumerable<Action> _calibrationActions;
        private readonly Action _cancelCalibration;
        private readonly Action _errorRestore;

        private IContainer components;

        private Label _preCalibrationMessage;
        private Nevron.UI.WinForm.Controls.NRichTextLabel _finalMessageLabel;
        private Panel _panel;

        /// <summary>
        /// Designer constructor: the three callbacks stay null, and only the other constructor sets
        /// them.
        /// </summary>
        public FinalStep()
        {
            InitializeComponent();
        }

        public FinalStep(IEnumerable<Action> calibrationActions, Action cancelCalibration, Action errorRestore,
            string modelName) : this()
        {
            _calibrationActions = calibrationActions;
            _cancelCalibration = cancelCalibration;
            _errorRestore = errorRestore;

            // modelName is the only format argument passed with the resource text.
            _finalMessageLabel.Text = String.Format(Resources.Calibration_FinalPageMessage, modelName);
        }

        #region IWizardPage Members

        object IWizardPage.Tag { get => base.Tag; set => Tag = value; }
        public string Title { get { return Resources.Calibration_FinalPageTitle; } }

        /// <summary>
        /// Получает и задает мастер, к которому этот шаг принадлежит.
        /// </summary>
        /// <value>Экземпляр мастера, которому <see cref="IWizardPage"/> принадлежит.</value>
        public IWizard Wizard { get; set; }

        /// <summary>
        /// Это свойство всегда false для этого шага.
        /// </summary>
        public Boolean IsSkip { get { return false; } }

        /// <summary>
        /// Nothing to prepare on activation, because the message text is fixed in the constructor.
        /// </summary>
        public void Activate()
        {
        }

        public bool Finish()
        {
            try
            {
                foreach (var action in _calibrationActions)
                {
                    action.Invoke();
                }
                // The wizard gets true only when every action completed without throwing.
                return true;
            }
            catch (CalibrationException)
            {
                // A CalibrationException gets a fixed resource message instead of its own text;
                // any other exception shows its Message.
                ShowErrorMessage(Resources.Calibration_CoefficientsCalculationErrorTryAgain);
                return false;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
                return false;
            }

        }

        private void ShowErrorMessage(string message)
        {
            // The error message shows first, then the cancel action runs, then the on-error
            // restore. Either call can throw; its error is shown and the next call still runs.
            Owen.ExternalInterfaces.MessageBoxEx.Show(message, Resources.String381, MessageBoxButtons.OK,
                OwenSystemImages.Exclamation, this);
            try
            {
                _cancelCalibration();
            }
            catch (Exception ex)
            {
                Owen.ExternalInterfaces.MessageBoxEx.Show(ex.Message, Resources.String381, MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation, this);
            }
            try
            {
                _errorRestore();
            }
            catch (Exception ex)
            {
                Owen.ExternalInterfaces.MessageBoxEx.Show(ex.Message, Resources.String381, MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation, this);
            }
        }

        /// <summary>
        /// Делаем в случае отказа пользователя от калибровки
        /// </summary>
        public void OnCancel()
        {
            // Only InvalidOperationException, UnauthorizedAccessException and IOException are
            // caught and shown; any other exception propagates to the caller. Unlike
            // ShowErrorMessage, these boxes get no owner window, and the error restore callback is
            // not run.
            try
            {
                _cancelCalibration();
            }
            catch (InvalidOperationException ex)
            {
                Owen.ExternalInterfaces.MessageBoxEx.Show(ex.Message, Resources.Calibration_InputMeasureTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
            }
            catch (UnauthorizedAccessException ex)
            {
                Owen.ExternalInterfaces.MessageBoxEx.Show(ex.Message, Resources.Calibration_InputMeasureTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
            }
            catch (System.IO.IOException ex)
            {
                Owen.ExternalInterfaces.MessageBoxEx.Show(ex.Message, Resources.Calibration_InputMeasureTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
            }
        }

        public void OnGoingToNext()
        {
        }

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

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._preCalibrationMessage = new System.Windows.Forms.Label();
            this._finalMessageLabel = new Nevron.UI.WinForm.Controls.NRichTextLabel();
            this._panel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this._finalMessageLabel)).BeginInit();
            this._panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _preCalibrationMessage
            // 
            this._preCalibrationMessage.AutoSize = true;
            this._preCalibrationMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this._preCalibrationMessage.Location = new System.Drawing.Point(0, 0);
            this._preCalibrationMessage.Name = "_preCalibrationMessage";
            this._preCalibrationMessage.Size = new System.Drawing.Size(0, 13);
            this._preCalibrationMessage.TabIndex = 0;
            // 
            // _finalMessageLabel;
            // 
            this._finalMessageLabel.ClientPadding = new Nevron.UI.NPadding(10, 10, 10, 10);
            this._finalMessageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._finalMessageLabel.Location = new System.Drawing.Point(0, 0);
            this._finalMessageLabel.Margin = new System.Windows.Forms.Padding(10);
            this._finalMessageLabel.Name = "_finalMessageLabel";
            this._finalMessageLabel.Padding = new System.Windows.Forms.Padding(10);
            this._finalMessageLabel.Size = new System.Drawing.Size(440, 175);
            this._finalMessageLabel.TabIndex = 1;
            this._finalMessageLabel.Text = "nRichTextLabel";
            // 
            // _panel;
            // 
            this._panel.Controls.Add(this._finalMessageLabel);
            this._panel.Controls.Add(this._preCalibrationMessage);
            this._panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._panel.Location = new System.Drawing.Point(0, 0);
            this._panel.Name = "_panel";
            this._panel.Size = new System.Drawing.Size(440, 175);
            this._panel.TabIndex = 2;
            // 
            // FinalStep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._panel);
            this.Name = "FinalStep";
            this.Size = new System.Drawing.Size(440, 175);
            ((System.ComponentModel.ISupportInitialize)(this._finalMessageLabel)).EndInit();
            this._panel.ResumeLayout(false);
            this._panel.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}

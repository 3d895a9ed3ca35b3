using System;
using System.Linq;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters
{
    partial class CalibrationPointsSettingsPage
    {
        /// <summary> 
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
        private System.Windows.Forms.ErrorProvider _pointsErrorProvider;
        private System.Windows.Forms.Panel _marginPanel;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._pointsErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this._marginPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this._pointsErrorProvider)).BeginInit();
            this._marginPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tableLayoutPanel
            // 
            this._tableLayoutPanel.AutoSize = true;
            this._tableLayoutPanel.ColumnCount = 2;
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanel.Location = new System.Drawing.Point(5, 5);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            this._tableLayoutPanel.RowCount = 2;
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._tableLayoutPanel.Size = new System.Drawing.Size(440, 165);
            this._tableLayoutPanel.TabIndex = 0;
            // 
            // _pointsErrorProvider
            // 
            this._pointsErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this._pointsErrorProvider.ContainerControl = this;
            // 
            // _marginPanel
            // 
            this._marginPanel.AutoSize = true;
            this._marginPanel.Controls.Add(this._tableLayoutPanel);
            this._marginPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._marginPanel.Location = new System.Drawing.Point(0, 0);
            this._marginPanel.Name = "_marginPanel";
            this._marginPanel.Padding = new System.Windows.Forms.Padding(5);
            this._marginPanel.Size = new System.Drawing.Size(450, 175);
            this._marginPanel.TabIndex = 0;
            // 
            // CalibrationPointsSettingsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this._marginPanel);
            this.MinimumSize = new System.Drawing.Size(450, 175);
            this.Name = "CalibrationPointsSettingsPage";
            this.Size = new System.Drawing.Size(450, 175);
            ((System.ComponentModel.ISupportInitialize)(this._pointsErrorProvider)).EndInit();
            this._marginPanel.ResumeLayout(false);
            this._marginPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Implementation of IWizardPage

        object IWizardPage.Tag
        {
            get => Tag;
            set => Tag = value;
        }

        public string Title => Properties.Resources.Calibration_SelectSettingsTitle;

        public IWizard Wizard { get; set; }

        public bool IsSkip => false;

        public void Activate()
        {
            Wizard.SetFinish(false);
        }

        public bool Finish()
        {
            return false;
        }

        public void OnCancel()
        {
        }

        public void OnGoingToPrevious()
        {
            if (!(Wizard is IWizardDynamic wizardDynamic))
                throw new NotSupportedException(nameof(IWizardDynamic));

            wizardDynamic.RemoveAllPagesAfter(this);
        }

        public void OnGoneToNext()
        {
        }

        public bool StepForward()
        {
            var correctData = _tableLayoutPanel.Controls
                .GetAllChildren()
                .All(c => string.IsNullOrEmpty(_pointsErrorProvider.GetError(c)));

            return correctData;
        }

        public void OnGoingToNext()
        {
            if (!(Wizard is IWizardDynamic wizardDynamic))
                throw new NotSupportedException(nameof(IWizardDynamic));

            wizardDynamic.AddPages(_presenter.CreateFollowingPages());
            _presenter.PrepareToCalibrate();
        }

        #endregion
    }
}

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters
{
    /// <summary>
    /// Class ElementSelectionPage.
    /// Implements the <see cref="Owen.ExternalInterfaces.IWizardPage" />
    /// Implements the <see cref="System.IDisposable" />
    /// </summary>
    /// <seealso cref="Owen.ExternalInterfaces.IWizardPage" />
    /// <seealso cref="System.IDisposable" />
    partial class ElementSelectionPage
    {
        /// <summary>
        /// <see cref="IContainer" />
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The label1
        /// </summary>
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// The n entry container1
        /// </summary>
        private Nevron.UI.WinForm.Controls.NEntryContainer nEntryContainer1;
        /// <summary>
        /// The n button1
        /// </summary>
        private Nevron.UI.WinForm.Controls.NButton nButton1;
        /// <summary>
        /// The n entry container2
        /// </summary>
        private Nevron.UI.WinForm.Controls.NEntryContainer nEntryContainer2;
        /// <summary>
        /// The n button2
        /// </summary>
        private Nevron.UI.WinForm.Controls.NButton nButton2;

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="Control"/> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose ( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose ();
            }
            base.Dispose ( disposing );
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent ()
        {
            var resources = new System.ComponentModel.ComponentResourceManager ( typeof(ElementSelectionPage) );
            label1 = new System.Windows.Forms.Label ();
            nEntryContainer1 = new Nevron.UI.WinForm.Controls.NEntryContainer ();
            nButton1 = new Nevron.UI.WinForm.Controls.NButton ();
            nEntryContainer2 = new Nevron.UI.WinForm.Controls.NEntryContainer ();
            nButton2 = new Nevron.UI.WinForm.Controls.NButton ();
            ((System.ComponentModel.ISupportInitialize)( nEntryContainer1 )).BeginInit ();
            nEntryContainer1.SuspendLayout ();
            ((System.ComponentModel.ISupportInitialize)( nEntryContainer2 )).BeginInit ();
            nEntryContainer2.SuspendLayout ();
            SuspendLayout ();
            // 
            // label1
            // 
            resources.ApplyResources ( label1, "label1" );
            label1.Name = "label1";
            // 
            // nEntryContainer1
            // 
            nEntryContainer1.ClientPadding = new Nevron.UI.NPadding ( 8, 10, 10, 8 );
            nEntryContainer1.Cursor = System.Windows.Forms.Cursors.Hand;
            nEntryContainer1.EntryControl = nButton1;
            nEntryContainer1.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.VerticalGlass;
            nEntryContainer1.Item.ImageSize = new(32, 32);
            nEntryContainer1.Item.ImageTextSpacing = 8;
            nEntryContainer1.LabelControlRelation = Nevron.UI.WinForm.Controls.LabelControlRelation.ControlToRight;
            nEntryContainer1.LabelSize = new(320, 0);
            resources.ApplyResources ( nEntryContainer1, "nEntryContainer1" );
            nEntryContainer1.Name = "nEntryContainer1";
            nEntryContainer1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.WhiteMetal;
            nEntryContainer1.ShadowInfo.Draw = false;
            nEntryContainer1.Click += OnAnaloqueInputsClick;
            // 
            // nButton1
            // 
            nButton1.ButtonProperties.ImageSize = new(32, 32);
            nButton1.ButtonProperties.ShowFocusRect = false;
            resources.ApplyResources ( nButton1, "nButton1" );
            nButton1.Name = "nButton1";
            nButton1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.WhiteMetal;
            nButton1.UseVisualStyleBackColor = false;
            // 
            // nEntryContainer2
            // 
            nEntryContainer2.ClientPadding = new Nevron.UI.NPadding ( 8, 10, 10, 8 );
            nEntryContainer2.Cursor = System.Windows.Forms.Cursors.Hand;
            nEntryContainer2.EntryControl = nButton2;
            nEntryContainer2.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.VerticalGlass;
            nEntryContainer2.Item.ImageSize = new(32, 32);
            nEntryContainer2.Item.ImageTextSpacing = 8;
            nEntryContainer2.LabelControlRelation = Nevron.UI.WinForm.Controls.LabelControlRelation.ControlToRight;
            nEntryContainer2.LabelSize = new(320, 0);
            resources.ApplyResources ( nEntryContainer2, "nEntryContainer2" );
            nEntryContainer2.Name = "nEntryContainer2";
            nEntryContainer2.ShadowInfo.Draw = false;
            nEntryContainer2.Click += OnAnaloqueOutputsClick;
            // 
            // nButton2
            // 
            nButton2.ButtonProperties.ImageSize = new(32, 32);
            nButton2.ButtonProperties.ShowFocusRect = false;
            resources.ApplyResources ( nButton2, "nButton2" );
            nButton2.Name = "nButton2";
            nButton2.UseVisualStyleBackColor = false;
            // 
            // ElementSelectionPage
            // 
            resources.ApplyResources ( this, "$this" );
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add ( label1 );
            Controls.Add ( nEntryContainer1 );
            Controls.Add ( nEntryContainer2 );
            Name = "ElementSelectionPage";
            ((System.ComponentModel.ISupportInitialize)( nEntryContainer1 )).EndInit ();
            nEntryContainer1.ResumeLayout ( false );
            ((System.ComponentModel.ISupportInitialize)( nEntryContainer2 )).EndInit ();
            nEntryContainer2.ResumeLayout ( false );
            ResumeLayout ( false );
            PerformLayout ();
        }

        #endregion
    }
}

namespace ProgramRelayFBD.Calibrating.PRMx3
{
    partial class PageOutputMin
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary> Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageOutputMin));
            this.textMinMeasure = new Nevron.UI.WinForm.Controls.NTextBox();
            this.labelMinMeasure = new System.Windows.Forms.Label();
            this.labelMinimum = new Nevron.UI.WinForm.Controls.NRichTextLabel();
            this.labelChannel = new Nevron.UI.WinForm.Controls.NRichTextLabel();
            this.gifImage1 = new ProgramRelayFBD.GifImage(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.labelMinimum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelChannel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gifImage1)).BeginInit();
            this.SuspendLayout();
            // 
            // textMinMeasure
            // 
            resources.ApplyResources(this.textMinMeasure, "textMinMeasure");
            this.textMinMeasure.Name = "textMinMeasure";
            this.textMinMeasure.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.System;
            this.textMinMeasure.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
            this.textMinMeasure.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            // 
            // labelMinMeasure
            // 
            this.labelMinMeasure.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelMinMeasure, "labelMinMeasure");
            this.labelMinMeasure.Name = "labelMinMeasure";
            // 
            // labelMinimum
            // 
            this.labelMinimum.ClientPadding = new Nevron.UI.NPadding(3);
            this.labelMinimum.FillInfo.Draw = false;
            this.labelMinimum.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.ColorOnly;
            this.labelMinimum.Item.ContentAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelMinimum.Item.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.labelMinimum.Item.Style.Glyph = new Nevron.UI.NRectShape(System.Drawing.Drawing2D.SmoothingMode.Default, new Nevron.GraphicsCore.NSize(0, 0), new Nevron.UI.NPadding(0), null, null, null, 0, Nevron.UI.RoundingEdges.AllCorners);
            this.labelMinimum.Item.Style.TextSmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            this.labelMinimum.Item.Text = resources.GetString("labelMinimum.Item.Text");
            this.labelMinimum.Item.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            resources.ApplyResources(this.labelMinimum, "labelMinimum");
            this.labelMinimum.Name = "labelMinimum";
            this.labelMinimum.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.System;
            this.labelMinimum.Palette.BlendStyle = Nevron.UI.BlendStyle.Office2007;
            this.labelMinimum.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.labelMinimum.ShadowInfo.Draw = false;
            this.labelMinimum.StrokeInfo.Draw = false;
            this.labelMinimum.TabStop = false;
            // 
            // labelChannel
            // 
            this.labelChannel.Item.ContentAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelChannel.Item.Style.TextFillStyle = new Nevron.GraphicsCore.NAdvancedGradientFillStyle(new Nevron.GraphicsCore.NArgbColor(((byte)(255)), ((byte)(0)), ((byte)(0)), ((byte)(0))), new Nevron.GraphicsCore.NAdvancedGradientPoint[] {
            new Nevron.GraphicsCore.NAdvancedGradientPoint(new Nevron.GraphicsCore.NArgbColor(((byte)(255)), ((byte)(255)), ((byte)(0)), ((byte)(0))), 50F, 0F, 0F, 100F, Nevron.GraphicsCore.AGPointShape.FocusX)});
            this.labelChannel.Item.Text = resources.GetString("labelChannel.Item.Text");
            resources.ApplyResources(this.labelChannel, "labelChannel");
            this.labelChannel.Name = "labelChannel";
            this.labelChannel.StrokeInfo.Rounding = 5;
            this.labelChannel.TabStop = false;
            // 
            // gifImage1
            // 
            this.gifImage1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.gifImage1, "gifImage1");
            this.gifImage1.Name = "gifImage1";
            this.gifImage1.TabStop = false;
            // 
            // PageOutputMin
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gifImage1);
            this.Controls.Add(this.textMinMeasure);
            this.Controls.Add(this.labelChannel);
            this.Controls.Add(this.labelMinMeasure);
            this.Controls.Add(this.labelMinimum);
            this.Name = "PageOutputMin";
            ((System.ComponentModel.ISupportInitialize)(this.labelMinimum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.labelChannel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gifImage1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private Nevron.UI.WinForm.Controls.NTextBox textMinMeasure;
        private System.Windows.Forms.Label labelMinMeasure;
        private Nevron.UI.WinForm.Controls.NRichTextLabel labelMinimum;
        private Nevron.UI.WinForm.Controls.NRichTextLabel labelChannel;
        private GifImage gifImage1;
    }
}

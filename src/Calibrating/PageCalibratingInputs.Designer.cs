namespace ProgramRelayFBD.Calibrating
{
	using System.ComponentModel;

	using Nevron.UI.WinForm.Controls;

	partial class PageCalibratingInputs
	{
		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textMessage = new Nevron.UI.WinForm.Controls.NRichTextLabel();
			((System.ComponentModel.ISupportInitialize)(this.textMessage)).BeginInit();
			this.SuspendLayout();
			// 
			// textMessage
			// 
			this.textMessage.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Color;
			this.textMessage.Item.ContentAlign = System.Drawing.ContentAlignment.TopLeft;
			this.textMessage.Item.Padding = new Nevron.UI.NPadding(5);
			this.textMessage.Location = new System.Drawing.Point(8, 8);
			this.textMessage.Name = "textMessage";
			this.textMessage.ShadowInfo.Draw = false;
			this.textMessage.Size = new System.Drawing.Size(421, 159);
			this.textMessage.StrokeInfo.Rounding = 5;
			this.textMessage.TabIndex = 0;
			// 
			// PageCalibratingInputs
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.textMessage);
			this.Name = "PageCalibratingInputs";
			this.Padding = new System.Windows.Forms.Padding(5);
			this.Size = new System.Drawing.Size(434, 175);
			((System.ComponentModel.ISupportInitialize)(this.textMessage)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private IContainer components;
		private NRichTextLabel textMessage;
	}
}

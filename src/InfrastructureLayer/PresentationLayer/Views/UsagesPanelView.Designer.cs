namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views
{
    partial class UsagesPanelView
    {
        private System.ComponentModel.IContainer container = new System.ComponentModel.Container();

        private Nevron.UI.WinForm.Controls.NTreeViewEx nTreeViewEx1;
        private System.Windows.Forms.Label label1;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                container?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.nTreeViewEx1 = new Nevron.UI.WinForm.Controls.NTreeViewEx();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label1.Location = new System.Drawing.Point(0, 175);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(462, 23);
            this.label1.TabIndex = 0;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // nTreeViewEx1
            // 
            this.nTreeViewEx1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nTreeViewEx1.ItemTextProcessMode = (Nevron.UI.WinForm.Controls.ItemTextProcessMode)3;
            this.nTreeViewEx1.Location = new System.Drawing.Point(0, 0);
            this.nTreeViewEx1.Name = "nTreeViewEx1";
            this.nTreeViewEx1.Size = new System.Drawing.Size(462, 175);
            this.nTreeViewEx1.TabIndex = 1;
            this.nTreeViewEx1.Text = "treeView";
            // 
            // UsagesPanelView
            // 
            this.Controls.Add(this.nTreeViewEx1);
            this.Controls.Add(this.label1);
            this.Name = "UsagesPanelView";
            this.Size = new System.Drawing.Size(462, 198);
            this.ResumeLayout(false);
        }

        #endregion
    }
}

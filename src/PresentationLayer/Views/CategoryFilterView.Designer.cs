using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    partial class CategoryFilterView
    {
        /// <summary> 
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Код, автоматически созданный в конструкторе компонентов

        /// <summary> 
        /// Метод для поддержки конструктора — не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CategoryFilterView));
            this.categoryListView = new Nevron.UI.WinForm.Controls.NListView();
            this.categoryHeader = new System.Windows.Forms.ColumnHeader();
            this.quantityHeader = new System.Windows.Forms.ColumnHeader();
            this.categoryGroupBox = new Nevron.UI.WinForm.Controls.NGroupBox();
            this.categoryGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // categoryListView
            // 
            this.categoryListView.AlternateRowColorBackColor = System.Drawing.Color.Empty;
            this.categoryListView.BackColor = System.Drawing.Color.FromArgb(( ( int ) ( (( byte ) ( 245 )) ) ), (( int ) ( ( byte ) ( 245 ) ) ), (( int ) ( ( byte ) ( 245 ) )));
            this.categoryListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.categoryListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.categoryHeader,
            this.quantityHeader});
            this.categoryListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.categoryListView.ForeColor = System.Drawing.Color.FromArgb(( ( int ) ( ( byte ) ( 0 ) ) ), (( int ) ( ( byte ) ( 0 ) ) ), (( int ) ( ( byte ) ( 0 ) )));
            this.categoryListView.FullRowSelect = true;
            this.categoryListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.categoryListView.HideSelection = false;
            this.categoryListView.Location = new System.Drawing.Point(5, 18);
            this.categoryListView.Name = "categoryListView";
            this.categoryListView.Size = new System.Drawing.Size(251, 284);
            this.categoryListView.Sorting = System.Windows.Forms.SortOrder.Descending;
            this.categoryListView.TabIndex = 4;
            this.categoryListView.UseCompatibleStateImageBehavior = false;
            this.categoryListView.View = System.Windows.Forms.View.Details;
            this.categoryListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.categoryListView_ItemSelectionChanged);
            this.categoryListView.Resize += new System.EventHandler(this.categoryListView_Resize);
            // 
            // categoryHeader
            // 
            this.categoryHeader.Text = "Категория";
            this.categoryHeader.Width = 200;
            // 
            // quantityHeader
            // 
            this.quantityHeader.Text = "Кол-во";
            this.quantityHeader.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.quantityHeader.Width = 50;
            // 
            // categoryGroupBox
            // 
            this.categoryGroupBox.Controls.Add(this.categoryListView);
            this.categoryGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.categoryGroupBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( ( byte ) ( 204 ) ));
            this.categoryGroupBox.Location = new System.Drawing.Point(0, 0);
            this.categoryGroupBox.Name = "categoryGroupBox";
            this.categoryGroupBox.Padding = new System.Windows.Forms.Padding(5);
            this.categoryGroupBox.Size = new System.Drawing.Size(261, 307);
            this.categoryGroupBox.TabIndex = 5;
            this.categoryGroupBox.TabStop = false;
            this.categoryGroupBox.Text = "Категория";
            // 
            // CategoryFilterView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.categoryGroupBox);
            this.Name = "CategoryFilterView";
            this.Size = new System.Drawing.Size(261, 307);
            this.categoryGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private NListView categoryListView;
        private System.Windows.Forms.ColumnHeader categoryHeader;
        private System.Windows.Forms.ColumnHeader quantityHeader;
        private NGroupBox categoryGroupBox;
    }
}

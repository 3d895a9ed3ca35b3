/*
 * Shows a print preview of a diagram document and lets the user change page setup, zoom, how many
 * pages appear at once and single-page layout before printing. The constructor builds an
 * NPrintDocument from the diagram, fills the combos and hooks the document's print events. While
 * the preview renders, those events count the pages in countPages. The isPrinting flag keeps a
 * real print job from touching that count. When rendering ends, the page label and navigation
 * buttons are refreshed, and in auto mode the preview grid is resized to fit every page.
 */
using Nevron.Diagram;
using Nevron.Diagram.Extensions;
using Nevron.UI.WinForm.Controls;
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Globalization;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
	public class PrintForm : NForm

		{
			private NPrintDocument document;

        private Int32 countPages = 0;

        private Boolean isPrinting = false;

        private IContainer components = null;

        private PrintPreviewControl printPreview;

        private NButton nButton1;

        private NButton nButton2;

        private NComboBox comboShowPages;

        private Label label1;

        private NGroupBox nGroupBox1;

        private NButton buttonPrev;

        private NButton buttonNext;

        private Label labelDisplayPages;

        private NComboBox comboScale;

        private Label label3;

        private NCheckBox nCheckBox1;

        private Label labelPageLayout;

        private NComboBox comboPageLayout;

        private NGroupBox nGroupBox2;

        /// <summary>
        /// True while the first show-pages item, the ItemShowPages(-1) entry, is selected. The
        /// setter ignores its value and always selects index 0.
        /// </summary>
        public bool IsAutoLayoutPages
			{
				get
					{
						return this.comboShowPages.SelectedIndex == 0;
					}
				set
					{
						this.comboShowPages.SelectedIndex = 0;
					}
			}

		public PrintForm()
			{
				InitializeComponent();

            // инициализация для языковых ресурсов


            this.comboPageLayout.Items.AddRange(new string[] 
											{
												 ProgramRelayFBD.Properties.Resources.String481, 
												 ProgramRelayFBD.Properties.Resources.String482, 
												 ProgramRelayFBD.Properties.Resources.String483,
                                                 ProgramRelayFBD.Properties.Resources.String484, 
                                                 ProgramRelayFBD.Properties.Resources.String485
											});

			}

			/// <summary>
			/// Statements run in order: the combos are filled before the event handlers that read
			/// them fire. The print events are hooked before the form is shown, so the first
			/// preview render is counted.
			/// </summary>
			public PrintForm(NDrawingDocument doc) : this()
				{
					NPrintManager printManager = new NPrintManager(doc);

					printManager.PageSettings.Landscape = true;

					this.document = printManager.CreatePrintDocument();
					// PrintDocument margins are in hundredths of an inch.
					this.document.DefaultPageSettings.Margins = new Margins(59, 59, 59, 59);

					this.printPreview.Document = this.document;

					this.IsAutoLayoutPages = true;

					// Finds the position of the manager's current layout in the CanvasLayout
					// enum's value order. This relies on comboPageLayout listing its five strings
					// in that same order, as OnSelectedLayout also does.
					Int32 index = 0;
					foreach (object obj in Enum.GetValues(typeof(CanvasLayout)))
						{
							if (obj.Equals(printManager.SinglePageLayout))
								{
									this.comboPageLayout.SelectedIndex = index;
									break;
								}
							index++;
						}

					this.comboShowPages.Items.AddRange(
                                                        new ItemShowPages[] 
                                                            {
                                                                 new ItemShowPages(-1),
                                                                 new ItemShowPages(1),
                                                                 new ItemShowPages(2),
                                                                 new ItemShowPages(4),
                                                                 new ItemShowPages(6)
                                                            });
					this.comboShowPages.SelectedIndex = 0;

					String[] testArray = new String[] { ProgramRelayFBD.Properties.Resources.String236, "25%", "50%", "75%", "100%", "150%", "250%", "500%"};

					foreach(String str in testArray)
						{
						comboScale.Items.Add(str);
						}
					this.comboScale.SelectedIndex = 0;

					this.document.PrintPage += this.document_PrintPage;
					this.document.BeginPrint += this.document_BeginPrint;
					this.document.EndPrint += this.document_EndPrint;
					// The handler is declared before it is assigned so the lambda can remove
					// itself. On close it unhooks all three print events and disposes the document
					// it created.
					FormClosedEventHandler onClosed = null;
					onClosed = delegate(object sender, FormClosedEventArgs e)
						{
							this.document.PrintPage -= this.document_PrintPage;
							this.document.BeginPrint -= this.document_BeginPrint;
							this.document.EndPrint -= this.document_EndPrint;
							this.FormClosed -= onClosed;
							this.document.Dispose();
						};
					this.FormClosed += onClosed;
				}

        /// <summary>
        /// Ends both preview renders and real print jobs. Only a preview updates the label and
        /// layout. The flag is then cleared so the next preview is counted again.
        /// </summary>
        private void document_EndPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
            {
                if (!isPrinting)
                    {
                        UpdateDisplayPages();
                        AutoLayoutPages();
                    }
                isPrinting = false;
            }

        /// <summary>
        /// A preview restarts the count from zero, so a re-render after a settings change recounts
        /// from scratch.
        /// </summary>
        private void document_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
            {
                if (!isPrinting)
                    {
                        countPages = 0;
                    }
            }

        /// <summary>
        /// Each preview page raises PrintPage once, so countPages ends up as the total page count.
        /// </summary>
        private void document_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
            {
                if (!isPrinting)
                    {
                        countPages++;
                    }
            }

        private void OnPageSetting(object sender, EventArgs e)
			{
				using (PageSetupDialog dialog = new PageSetupDialog())
					{
						dialog.AllowOrientation = true;
						dialog.AllowPrinter = true;
						// The settings are cloned, so cancelling the dialog leaves the document
						// unchanged. The margins are converted from display units to tenths of a
						// millimetre before the dialog is shown.
						dialog.PageSettings = (PageSettings)this.document.DefaultPageSettings.Clone();
						dialog.PageSettings.Margins = PrinterUnitConvert.Convert(
						   this.document.DefaultPageSettings.Margins, PrinterUnit.Display,
						   PrinterUnit.TenthsOfAMillimeter);
						if (dialog.ShowDialog() == DialogResult.OK)
							{
								// Invalidating re-renders the preview, which raises BeginPrint,
								// PrintPage and EndPrint again and recounts the pages.
								this.document.DefaultPageSettings = dialog.PageSettings;
								// печать заново
								this.printPreview.InvalidatePreview();
							}
					}
			}

		private void OnPrinting(object sender, EventArgs e)
			{
            using (PrintDialog dialog = new PrintDialog())
                {
                    dialog.Document = this.document;
                    dialog.ShowNetwork = true;
                    dialog.UseEXDialog = true;

                    if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            // Set before Print so the counting handlers skip this job and
                            // countPages keeps the preview's total.
                            isPrinting = true;
                            this.document.Print();
                        }
                }
			}

		/// <summary>
		/// Index 0 (auto) does no relayout here. That happens in AutoLayoutPages once the re-render
		/// triggered below finishes.
		/// </summary>
		private void OnSelectedShowPages(object sender, EventArgs e)
			{
				switch (this.comboShowPages.SelectedIndex)
					{
						case 1:
							RelayoutPages(1);
							break;
						case 2:
							RelayoutPages(2);
							break;
						case 3:
							RelayoutPages(4);
							break;
						case 4:
							RelayoutPages(6);
							break;
					}
				this.printPreview.StartPage = 0;
				this.printPreview.InvalidatePreview();
			}

		private void OnSelectedScale(object sender, EventArgs e)
			{
				// The first item, a resource string, turns on AutoZoom. The others are
				// percentages, for example "150%" gives 150 and a Zoom of 1.5.
				String text = this.comboScale.SelectedItem.ToString().TrimEnd('%');
				if (String.Equals(text, ProgramRelayFBD.Properties.Resources.String236, StringComparison.Ordinal))
					{
						this.printPreview.AutoZoom = true;
					}
				else
					{
						this.printPreview.AutoZoom = false;
						Int32 zoomPercent;
						Int32.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture.NumberFormat, out zoomPercent);
						this.printPreview.Zoom = zoomPercent / 100.0;
					}
				this.printPreview.InvalidatePreview();
			}

		private void OnSelectedLayout(object sender, EventArgs e)
			{

            // Each combo index maps directly to the CanvasLayout value with the same number.
            switch (((NComboBox)sender).SelectedIndex)
					{
						case 0:
							this.document.PrintManager.SinglePageLayout = (CanvasLayout)0;
							break;
						case 1:
							this.document.PrintManager.SinglePageLayout = (CanvasLayout)1;
							break;
						case 2:
							this.document.PrintManager.SinglePageLayout = (CanvasLayout)2;
							break;
						case 3:
							this.document.PrintManager.SinglePageLayout = (CanvasLayout)3;
							break;
						case 4:
							this.document.PrintManager.SinglePageLayout = (CanvasLayout)4;
							break;
					}
				this.printPreview.InvalidatePreview();
			}

		private void OnOnePageOnly(object sender, EventArgs e)
			{
            NCheckBox comboBox = (NCheckBox)sender;

				this.document.PrintManager.PrintOnSinglePage = comboBox.Checked;
				this.printPreview.InvalidatePreview();

				// Layout choice only applies to single-page printing, and page navigation makes no
				// sense then, so the two groups are enabled as opposites.
				this.comboPageLayout.Enabled = comboBox.Checked;
				this.labelPageLayout.Enabled = comboBox.Checked;
				this.buttonPrev.Enabled = !comboBox.Checked;
				this.buttonNext.Enabled = !comboBox.Checked;
				this.printPreview.StartPage = 0;
			}

		private void OnPrevDisplayPage(object sender, EventArgs e)
			{
				if (this.printPreview.StartPage > 0)
					this.printPreview.StartPage--;
				this.UpdateDisplayPages();
			}

		private void OnNextDisplayPage(object sender, EventArgs e)
			{
				// There is no upper bound here. Going past the last page is prevented only by
				// UpdateDisplayPages disabling buttonNext.
				this.printPreview.StartPage++;
				this.UpdateDisplayPages();
			}

		private void UpdateDisplayPages()
			{
				// Arguments are reordered by the format string, for example StartPage 2 and 5
				// pages gives "3 <String460> 5".
				this.labelDisplayPages.Text = String.Format("{0} {2} {1}", (this.printPreview.StartPage + 1), this.countPages, ProgramRelayFBD.Properties.Resources.String460);

				ItemShowPages item = this.comboShowPages.SelectedItem as ItemShowPages;
				// Navigation is possible only in a fixed mode that shows fewer pages than exist.
				// For example, with the 2-page item, 5 pages and StartPage 0, Prev is disabled and
				// Next is enabled.
				Boolean boolValue = (!this.IsAutoLayoutPages &&
												item != null &&
												item.CountPage < this.countPages);
				this.buttonPrev.Enabled = boolValue && this.printPreview.StartPage > 0;
				this.buttonNext.Enabled = boolValue && this.printPreview.StartPage < (this.countPages - 1);
			}

		/// <summary>
		/// Builds a near-square grid: columns = ceil(sqrt(count)) and rows = ceil(count / columns).
		/// For example, 6 gives 3×2, 4 gives 2×2 and 2 gives 2×1.
		/// </summary>
		private void RelayoutPages(Int32 count)
			{
				this.printPreview.Columns = Math.Max(1, (Int32)Math.Ceiling(Math.Sqrt(count)));
				try
					{
						// A count of 0 gives one column and Rows 0, which the control rejects with
						// ArgumentOutOfRangeException. That is swallowed, so the previous row
						// count stays.
						this.printPreview.Rows = count / this.printPreview.Columns + (count % this.printPreview.Columns != 0 ? 1 : 0);
					}
				catch (ArgumentOutOfRangeException)
					{
						//ignore
					}
			}

		private void AutoLayoutPages()
			{
				if (!this.IsAutoLayoutPages)
					return;
				this.RelayoutPages(this.countPages);
			}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the controls, applies their localized resources, applies the same palette to
		/// each Nevron control and wires the event handlers listed above.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(PrintForm));
			printPreview = new PrintPreviewControl();
			nButton1 = new NButton();
			nButton2 = new NButton();
			comboShowPages = new NComboBox();
			label1 = new Label();
			nGroupBox1 = new NGroupBox();
			comboScale = new NComboBox();
			label3 = new Label();
			buttonPrev = new NButton();
			buttonNext = new NButton();
			labelDisplayPages = new Label();
			nCheckBox1 = new NCheckBox();
			labelPageLayout = new Label();
			comboPageLayout = new NComboBox();
			nGroupBox2 = new NGroupBox();
			nGroupBox1.SuspendLayout();
			nGroupBox2.SuspendLayout();
			SuspendLayout();



            resources.ApplyResources(printPreview, "printPreview");
            printPreview.Name = "printPreview";

            // 
            // nButton1
            // 
            resources.ApplyResources(nButton1, "nButton1");
			nButton1.Name = "nButton1";

			nButton1.Palette.BaseScheme = ((ColorScheme)(29));
			nButton1.Palette.BlendStyle = ((Nevron.UI.BlendStyle)(2));
			nButton1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245))))); 

            nButton1.UseVisualStyleBackColor = false; 

            nButton1.Click += new EventHandler(OnPageSetting);
			// 
			// nButton2
			// 
            resources.ApplyResources(nButton2, "nButton2");
            nButton2.Name = "nButton2";

			nButton2.Palette.BaseScheme = ((ColorScheme)(29));
			nButton2.Palette.BlendStyle = ((Nevron.UI.BlendStyle)(2));
			nButton2.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245))))); 

            nButton2.UseVisualStyleBackColor = false; 

            nButton2.Click += new EventHandler(OnPrinting);
			// 
			// comboShowPages
			// 
			comboShowPages.ListProperties.ColumnOnLeft = false;
            resources.ApplyResources(comboShowPages, "comboShowPages");
            comboShowPages.Name = "comboShowPages";

			comboShowPages.Palette.BaseScheme = ((ColorScheme)(29));
			comboShowPages.Palette.BlendStyle = ((Nevron.UI.BlendStyle)(2));
			comboShowPages.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245))))); 

            comboShowPages.SelectedIndexChanged += new EventHandler(OnSelectedShowPages);
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// nGroupBox1
			// 
			nGroupBox1.Controls.Add(comboScale);
			nGroupBox1.Controls.Add(label3);
			nGroupBox1.Controls.Add(comboShowPages);
			nGroupBox1.Controls.Add(label1);
            resources.ApplyResources(nGroupBox1, "nGroupBox1");
            nGroupBox1.Name = "nGroupBox1";

			nGroupBox1.Palette.BaseScheme = ((ColorScheme)(29));
			nGroupBox1.Palette.BlendStyle = ((Nevron.UI.BlendStyle)(2));
			nGroupBox1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245))))); 
			nGroupBox1.TabStop = false;
			// 
			// comboScale
			// 
			comboScale.ListProperties.ColumnOnLeft = false;
            resources.ApplyResources(comboScale, "comboScale");
            comboScale.Name = "comboScale";

			comboScale.Palette.BaseScheme = ((ColorScheme)(29));
			comboScale.Palette.BlendStyle = ((Nevron.UI.BlendStyle)(2));
			comboScale.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245))))); 

            comboScale.SelectedIndexChanged += new EventHandler(OnSelectedScale);
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
    

			// 
			// buttonPrev
			// 
			resources.ApplyResources(buttonPrev, "buttonPrev");
			buttonPrev.Name = "buttonPrev";

			buttonPrev.Palette.BaseScheme = ((ColorScheme)(29));
			buttonPrev.Palette.BlendStyle = ((Nevron.UI.BlendStyle)(2));
			buttonPrev.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245))))); 

            buttonPrev.UseVisualStyleBackColor = false; 

            buttonPrev.Click += new EventHandler(OnPrevDisplayPage);
			// 
			// buttonNext
			// 
			resources.ApplyResources(buttonNext, "buttonNext");
			buttonNext.Name = "buttonNext";

			buttonNext.Palette.BaseScheme = ((ColorScheme)(29));
			buttonNext.Palette.BlendStyle = ((Nevron.UI.BlendStyle)(2));
			buttonNext.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245))))); 

            buttonNext.UseVisualStyleBackColor = false; 

            buttonNext.Click += new EventHandler(OnNextDisplayPage);
			// 
			// labelDisplayPages
			// 
			resources.ApplyResources(labelDisplayPages, "labelDisplayPages");
            labelDisplayPages.Name = "labelDisplayPages";
           
            // 
			// nCheckBox1
			// 
            resources.ApplyResources(nCheckBox1, "nCheckBox1");
            nCheckBox1.ButtonProperties.BorderOffset = 2;
			nCheckBox1.Name = "nCheckBox1";

			nCheckBox1.Palette.BaseScheme = ((ColorScheme)(29));
			nCheckBox1.Palette.BlendStyle = ((Nevron.UI.BlendStyle)(2));
			nCheckBox1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245))))); 

            nCheckBox1.CheckedChanged += new EventHandler(OnOnePageOnly);
			// 
			// labelPageLayout
			// 
			resources.ApplyResources(labelPageLayout, "labelPageLayout");
            labelPageLayout.Name = "labelPageLayout";
          
			// 
			// comboPageLayout
			// 
            	resources.ApplyResources(comboPageLayout, "comboPageLayout");
            comboPageLayout.ListProperties.ColumnOnLeft = false;
            comboPageLayout.Name = "comboPageLayout";

			comboPageLayout.Palette.BaseScheme = ((ColorScheme)(29));
			comboPageLayout.Palette.BlendStyle = ((Nevron.UI.BlendStyle)(2));
			comboPageLayout.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245))))); 

            comboPageLayout.SelectedIndexChanged += new EventHandler(OnSelectedLayout);
			// 
			// nGroupBox2
			// 
			nGroupBox2.Controls.Add(comboPageLayout);
			nGroupBox2.Controls.Add(nCheckBox1);
			nGroupBox2.Controls.Add(labelPageLayout);
            resources.ApplyResources(nGroupBox2, "nGroupBox2");
            nGroupBox2.Name = "nGroupBox2";

			nGroupBox2.Palette.BaseScheme = ((ColorScheme)(29));
			nGroupBox2.Palette.BlendStyle = ((Nevron.UI.BlendStyle)(2));
			nGroupBox2.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245))))); 
			nGroupBox2.TabStop = false;
			// 
			// PrintForm
			// 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;

            this.Controls.Add(nGroupBox2);
			Controls.Add(buttonNext);
			Controls.Add(labelDisplayPages);
			Controls.Add(buttonPrev);
			Controls.Add(nGroupBox1);
			Controls.Add(nButton2);
			Controls.Add(nButton1);
			Controls.Add(printPreview);
			Name = "PrintForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			nGroupBox1.ResumeLayout(false);
			nGroupBox1.PerformLayout();
			nGroupBox2.ResumeLayout(false);
			nGroupBox2.PerformLayout();
			ResumeLayout(false);
		}

		/// <summary>
		/// A show-pages combo entry holding the number of pages to display at once, where -1 stands
		/// for automatic layout.
		/// </summary>
		internal class ItemShowPages
			{
				private Int32 countPage;

				internal Int32 CountPage
					{
						get
							{
								return this.countPage;
							}
					}

				internal ItemShowPages(Int32 countPage) 
					{ 
						this.countPage = countPage; 
					}

				/// <summary>
				/// -1 shows String459 alone. Otherwise the number is followed by String456 for 1,
				/// String458 for 2 to 4 and String457 above 4.
				/// </summary>
				public override String ToString()
					{
						String title = null;
						if (this.countPage == 1)
							title = " " + ProgramRelayFBD.Properties.Resources.String456;
						else if (this.countPage > 4)
							title = " " + ProgramRelayFBD.Properties.Resources.String457;
						else if (this.countPage > 1)
							title = " " + ProgramRelayFBD.Properties.Resources.String458;
						return this.countPage < 0 ? ProgramRelayFBD.Properties.Resources.String459 : (this.countPage.ToString() + title);
					}
			}
		}
}
